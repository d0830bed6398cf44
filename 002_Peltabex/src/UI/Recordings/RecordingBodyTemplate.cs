using System.Net;
using System.Text;

namespace Peltabex.UI.Recordings
{
    /// <summary>
    /// Builds the HTML page the recording details view shows. The body is already HTML and goes
    /// in as it is; the subject is escaped.
    /// </summary>
    public class RecordingBodyTemplate
    {
        public RecordingBodyModel Model { get; set; }

        public string GenerateString()
        {
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\" />");
            sb.Append("<style type=\"text/css\">body {font-family: sans-serif; font-size: 15px; margin: 12px; word-wrap: break-word;}</style>");
            sb.Append("</head><body>");
            if (!string.IsNullOrEmpty(Model.Subject))
            {
                sb.Append("<h3>").Append(WebUtility.HtmlEncode(Model.Subject)).Append("</h3>");
            }
            sb.Append(Model.Body);
            sb.Append("</body></html>");
            return sb.ToString();
        }
    }
}
