/*
 * Shared color palette for the UI, held as static fields read across pages and cells.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class Colors
	{
		public Colors()
		{
		}

		public static Color Primary = Color.FromHex ("2196F3");
		public static Color PrimaryDark = Color.FromHex ("1976D2");
		public static Color PrimaryLight = Color.FromHex ("BBDEFB");

		public static Color Accent = Color.FromHex ("FF5252");

		public static Color TextOnDark = Color.FromHex ("FFFFFF");
		public static Color TextOnLight = Color.FromHex ("212121");

		public static Color TextSecondaryOnLight = Color.FromHex ("757575");
		public static Color TextSecondaryOnDark = Color.FromHex ("555555");

		public static Color TextPlaceholderOnLight = Color.FromHex ("E1E1E1");

		public static Color DarkButtonbackground = Color.FromHex ("757575");

		/// <summary>
		/// Static initializers run in declaration order, so this copies Primary only because
		/// Primary is declared above it; Color is a struct, so later reassigning Primary does not
		/// change TextLink.
		/// </summary>
		public static Color TextLink = Primary;

		/// <summary>
		/// White text at half its alpha, e.g. alpha 1 × 0.5 = 0.5.
		/// </summary>
		public static Color DarkPlaceholderText = TextOnDark.MultiplyAlpha (0.5);

		public static Color Line = Color.FromHex ("E0E0E0");
		public static Color LineLight = Color.FromHex ("DEDEDE");
		public static Color LineDark = Color.FromHex ("BDBDBD");

		public static Color BackgroundDarkColor = Color.FromHex ("F5F5F5");
		public static Color BackgroundLightColor = Color.FromHex ("FFFFFF");
	}
}
