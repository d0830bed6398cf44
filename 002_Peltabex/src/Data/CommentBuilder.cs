using Peltabex.Lib;
using System;

namespace Peltabex.Data
{
  public class CommentBuilder : BaseBuilder
  {

    /// <summary>
    /// the comment author/user
    /// </summary>
    public User Author { get; set; }

    /// <summary>
    /// time and date the comment was made
    /// </summary>
    public DateTime Timestamp { get; set; }

    /// <summary>
    /// an HTML text body containing the note
    /// </summary>
    public string Body { get; set; }
  }
}
