using System.Threading.Tasks;

namespace Peltabex.Lib
{
	/// <summary>
	/// Email composer.
	/// </summary>
	public interface IEmailDraftProvider
	{

		Task<bool> DraftMessage (EmailDraftArgs args);
	}
}
