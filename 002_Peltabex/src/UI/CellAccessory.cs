/*
 * Trailing cell accessory with explicit values: none, disclosure indicator or checkmark.
 */
namespace Peltabex.UI
{
	public enum CellAccessory
	{
		None = 0,
		DisclosureIndicator = 1,
		Checkmark = 2
	}

}
