/*
 * Converts a System.Uri to an Android.Net.Uri by parsing its string form.
 */
using Android.Net;
using System;

namespace Peltabex.Droid.Extensions
{
    public static class UriExtensions
    {
        public static Android.Net.Uri ToAndroidUri(this System.Uri uri)
        {
            return Android.Net.Uri.Parse(uri.ToString());
        }
    }
}
