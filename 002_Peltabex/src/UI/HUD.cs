/*
 * Shows a checkmark image with a message through the dialogs service, for one second unless a
 * duration is given.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Splat;

namespace Peltabex.UI
{
	public static class HUD
	{
		public static async Task ShowSuccessNotice(string message = "Done", TimeSpan? duration = null)
		{
			if(duration == null)
				duration = TimeSpan.FromSeconds(1);
			var image = await BitmapLoader.Current.LoadFromResource("hud_checkmark.png", null, null);
			// The duration is passed in whole milliseconds, truncated to int: the default one
			// second becomes 1000.
			UserDialogs.Instance.ShowImage(image, message, (int)duration.Value.TotalMilliseconds);
		}
	}
}
