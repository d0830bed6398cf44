using Peltabex.Data;
namespace Peltabex.UI
{
	/// <summary>
	/// Content page.
	/// </summary>
	public interface IContentPage
	{
		IKeyable CurrentContent { get; }
	}
}
