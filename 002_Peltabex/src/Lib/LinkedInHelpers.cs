using System;
using System.Text.RegularExpressions;

namespace Peltabex.Lib
{
  public static class LinkedInHelpers
  {
    private const string ProfileBaseUrl = "https://www.linkedin.com/in/";
    private static readonly Regex ProfileUrlPattern = new Regex(@"linkedin\.com/in/([^/?#\s]+)", RegexOptions.IgnoreCase);

    /// <summary>
    /// The username of a profile address such as https://www.linkedin.com/in/jdoe, or null when
    /// the value is not one.
    /// </summary>
    public static string ExtractUsername(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      var match = ProfileUrlPattern.Match(value);
      return match.Success ? Uri.UnescapeDataString(match.Groups[1].Value) : null;
    }

    /// <summary>
    /// The web profile for a value that is a profile address or a bare username.
    /// </summary>
    public static Uri WebProfileUrl(string value)
    {
      if (Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http"))
        return uri;
      var username = ExtractUsername(value) ?? value?.Trim() ?? "";
      return new Uri(ProfileBaseUrl + Uri.EscapeDataString(username));
    }
  }
}
