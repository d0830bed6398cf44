using Xamarin.Forms;

namespace Peltabex.UI
{
    /// <summary>
    /// Picks a value by platform: the iOS value on iOS, the Android value everywhere else.
    /// </summary>
    public static class DeviceUtil
    {
        public static T OnDevice<T>(T iOS, T Android) =>
            Device.RuntimePlatform == Device.iOS ? iOS : Android;
    }
}
