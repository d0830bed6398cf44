/*
 * Controls whether the new button is visible.
 */
namespace Peltabex.UI
{
	public interface INewButtonController
	{
		bool Visible { get; set; } 
	}
}
