using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
  /// <summary>Represents a collection of comments that are associated with an entity, such as a person/deal/email etc.</summary>
  /// <remarks>New <see cref="Comment"/> entities are added for each submission, although comments are not dynamically loaded we use all
  ///   all the features of base list  (e.g.add, remove, find) for sanity of UI naming conventions</remarks>
  public class CommentList : EntityList<Comment>
  {
    // get the last comment chronologically
    public Comment Last => Count > 0 ? this[Count - 1] : null;

    public static readonly CommentList Empty = new CommentList();

    /// <summary>
    /// Converts our dynamic object to a JObject instead of serializing our types.  We want to provide the raw JObject so
    /// future properties are not lost
    /// </summary>
    public JArray ToJsonArray()
    {
      // Each comment is written out through ToJsonData(true), the same call Account uses for its
      // User.
      var array = new JArray();
      foreach (var comment in this)
        array.Add(comment.ToJsonData(true));
      return array;
    }

    /// <summary>
    /// a convenience method casting the data and talking to the constructor
    /// </summary>
    public static CommentList FromData(JArray data)
    {
      var result = new CommentList();
      // A null array gives an empty list rather than null.
      if (data != null)
        result.LoadObjects(data);
      return result;
    }

    /// <summary>
    /// a convenience method casting the data and talking to the constructor
    /// </summary>
    public static CommentList FromData(JObject data)
    {
        var result = new CommentList();
        // The JObject form goes through LoadData, while the JArray form above goes through
        // LoadObjects.
        if (data != null)
            result.LoadData(data);
        return result;
    }

        public CommentList() : base() { }
  }
}
