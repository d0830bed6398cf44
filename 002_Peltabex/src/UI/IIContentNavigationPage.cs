using Peltabex.Data;

namespace Peltabex.UI
{
	/// <summary>
	/// I content navigation page.
	/// </summary>
	public interface IIContentNavigationPage
	{
		IContentPage CurrentContentPage { get; }
		IKeyable CurrentContent { get; }
	}
}
