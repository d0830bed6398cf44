/*
 * Status bar content style, either dark or light.
 */
namespace Peltabex.UI
{
	public enum StatusBarStyle
	{
		Dark,
		Light
	}
}
