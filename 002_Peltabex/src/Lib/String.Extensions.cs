// Common extension methods

using System;
using System.Text.RegularExpressions;

namespace Peltabex.Lib
{
  public static class StringExtensions
  {
    /// <summary>
    /// This matches runs of two or more whitespace characters only; a single tab or newline is left
    /// as it is.
    /// </summary>
    private static readonly Regex SqueezeWhiteSpacePattern = new Regex(@"\s{2,}", RegexOptions.Compiled);
    public static string TrimAndReduce(this string str)
    {
      // Null becomes an empty string. "  a \t b " becomes "a b".
      return ConvertWhitespacesToSingleSpaces(str).Trim();
    }
    public static string ConvertWhitespacesToSingleSpaces(this string value)
    {
      return value == null ? string.Empty : SqueezeWhiteSpacePattern.Replace(value, " ");
    }

    // more are possible look at Newtonsoft's JsonTextWriter
    public static string JavascriptEscape(this string param)
    {
      // The result includes the surrounding double quotes, and null becomes the text null.
      return Newtonsoft.Json.JsonConvert.ToString(param);
    }
    /// <summary>
    /// Just a shim for System.Uri.EscapeDataString
    /// </summary>
    public static string EscapeAsData(this string value)
      => Uri.EscapeDataString(value);

    /// <summary>
    /// Just a shim for System.Uri.EscapeUriString
    /// </summary>
    public static string EscapeAsUri(this string value)
      => Uri.EscapeUriString(value);

  }
}
