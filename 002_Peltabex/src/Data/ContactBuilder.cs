using System;

namespace Peltabex.Data
{
  public class ContactBuilder : BaseBuilder
  {

    /// <summary>
    /// Whether this is a Contact representing a Person or a Company
    /// </summary>
    public ContactType Type { get; set; }

    /// <summary>
    /// Name of Person or Company
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Summary line for the contact's title and details (e.g. subtitle)
    /// </summary>
    public string Summary { get; set; }

    /// <summary>
    /// Avatar URL (gravatar.com or peltabex hosted)
    /// </summary>
    public string AvatarUrl { get; set; }

    /// <summary>
    /// the fieldset for the contact's information
    /// </summary>
    public FieldSet FieldSet { get; set; }

    /// <summary>
    /// tags applied to the contact
    /// </summary>
    public TagList Tags { get; set; }

    /// <summary>
    /// the creation date of the BaseObject
    /// </summary>
    public DateTime Created { get; set; }

    /// <summary>
    /// the timestamp of the most recent edit to the BaseObject
    /// </summary>
    public DateTime Updated { get; set; }


  }
}
