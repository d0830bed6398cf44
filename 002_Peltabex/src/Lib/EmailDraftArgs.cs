namespace Peltabex.Lib
{
  /// <summary>
  /// What an email draft is prepared from: recipients, subject, body and logs to attach.
  /// </summary>
  public class EmailDraftArgs
  {
    public string[] Recipients { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public string Logs { get; set; }
  }
}
