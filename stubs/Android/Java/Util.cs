// Stand-in for java.util.Locale (the device locale, taken from the host's culture; en_US when it has none)
// and for org.json, which the head imports without using.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                if (string.IsNullOrEmpty(culture.Name)) return new Locale { Language = "en", Country = "US" };
                return new Locale
                {
                    Language = culture.TwoLetterISOLanguageName,
                    Country = culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName,
                };
            }
        }

        public string Language { get; private set; }
        public string Country { get; private set; }
    }
}

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object { }
}
