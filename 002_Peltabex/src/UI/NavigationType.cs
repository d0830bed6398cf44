/*
 * What caused a web view navigation, such as a clicked link or a form submission.
 */
namespace Peltabex.UI
{
	public enum NavigationType
	{
		LoadHtml,
		LinkActivated,
		FormSubmitted,
		Reload,
		History
	}
}
