using System;
using System.Text.RegularExpressions;

namespace Peltabex.Lib
{
  public static class StringHelpers
  {
    /// <summary>
    /// An simple/syntax valid email address check
    /// To confirm an address accepts mail complete the validation via an email round trip
    /// Warning this simple email address test will dent your pants on Gmail accounts
    /// e.g. name.othername+customized.notation@gmail.com are valid email addresses according to the official rules but Google
    /// strips out dots and any plus notation when delivering mail.  In addition, Gmail's validator (as of writing) chokes on
    /// really long names.
    /// </summary>

    private static readonly Regex EmailPattern = new Regex(
      @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
      RegexOptions.IgnoreCase
    );

    /// <summary>
    /// A null value makes Regex.IsMatch throw ArgumentNullException.
    /// </summary>
    public static bool IsValidEmailAddress(this string value)
      => EmailPattern.IsMatch(value);

    /// <summary>
    /// Determines if the uri has proper format
    /// </summary>
    public static bool IsValidUri(this string value)
      => Uri.IsWellFormedUriString(value, UriKind.Absolute);

    public static string TryToForceUri(this string value)
    {
      if (value.IsValidUri())
        return value;
      var stringWithHttp = "http://" + value;
      return stringWithHttp.IsValidUri() ? stringWithHttp : value;
    }

    /// <summary>
    /// Truncates the string to maxChars and appends the suffix when it was longer
    /// </summary>
    public static string Truncate(this string value, int maxChars, string suffix = "...")
      => value == null ? null : value.Length > maxChars ? value.Substring(0, maxChars) + suffix : value;

    /// <summary>
    /// Returns a mask of the given character, maxLength long, or as long as the value when maxLength is 0
    /// </summary>
    public static string Mask(this string value, int maxLength = 6, char character = '*')
    {
      // The default hides the value's real length: "ab" and "abcdefgh" both become "******". A
      // negative maxLength throws.
      return value == null
        ? null
        : new string(character, maxLength == 0 ? value.Length /* want to preserve length in this case*/ : maxLength);
    }
  }
}
