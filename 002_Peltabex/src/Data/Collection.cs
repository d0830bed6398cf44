/*
 * Holds a named collection typed as deals or cases, and copies its fields to and from a
 * CollectionBuilder or a JSON object through the entity load overrides. In JSON the case type is
 * spelled "kase". As an ISubject it describes itself by its name and keys itself by its runtime
 * type name and ID.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Peltabex.Data
{
    /// <summary>
    /// searchable collection of entities
    /// Collections are either a collection of deals or cases
    /// </summary>
    public class Collection : Entity<CollectionBuilder>,
		ISubject
  {
    /// <summary>
    /// is this a collection of deals or cases
    /// </summary>
    public CollectionType Type { get; private set; }

    /// <summary>
    /// name of the collection
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Shared instance made by the private constructor, so no load runs: Name is null and Type is
    /// at its default.
    /// </summary>
    public static readonly Collection Empty = new Collection();

    private Collection()
    {

    }

    #region Populating from [builder] object
    public Collection(CollectionBuilder builder) { LoadFromBuilder(builder); }

    protected override void LoadToBuilder(CollectionBuilder builder)
    {
      base.LoadToBuilder(builder);
      builder.Type = Type;
      builder.Name = Name;
    }
    protected override void LoadFromBuilder(CollectionBuilder builder)
    {
      base.LoadFromBuilder(builder);
      Type = builder.Type;
      Name = builder.Name;
    }
    #endregion

    #region Populating from JSON object
    public Collection(JObject data) { LoadFromData(data); }
    protected override void LoadToData(JObject data)
    {
      base.LoadToData(data);

      data["object"] = "collection";
      data["name"] = Name;
      // Only Deal and Case are written; any other Type value leaves "type" out of the JSON.
      switch (Type)
      {
        case CollectionType.Deal:
          data["type"] = "deal";
          break;
        case CollectionType.Case:
          data["type"] = "kase";
          break;
      }
    }

    protected override void LoadFromData(JObject data)
    {
      base.LoadFromData(data);
      if (data == null) return;

      Name = data.Value<string>("name");
      string type = data.Value<string>("type");
      // A missing or unknown type string leaves Type unchanged, which on a new instance is the
      // enum default.
      switch (type)
      {
        case "deal":
          Type = CollectionType.Deal;
          break;
        case "kase":
          Type = CollectionType.Case;
          break;
      }
    }
    #endregion

    protected override void DebugAnnotations(List<string> annotations)
    {
      base.DebugAnnotations(annotations);

      annotations.Add($"{nameof(Name)}={Name}");
      annotations.Add($"{nameof(Type)}={Type.ToString()}");
    }

    #region ISubject
    public string SubjectDescription => Name;
    /// <summary>
    /// Uses the runtime type, so for an ID of 42 the key is "Collection:42". A subclass would put
    /// its own name first.
    /// </summary>
    public string Key => GetType().Name + ":" + ID;
    #endregion

    #region IEquatable<Collection>
    public bool Equals(Collection other)
    {
      if (other == null) return false;

      return base.Equals(other)
        && string.Equals(Name, other.Name)
        && Equals(Type, other.Type);
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      var other = obj as Collection;
      if (other == null) return false;
      return Equals(other);
    }
    public override int GetHashCode() {
      // The same sum of parts times 31 as in Account: base 1, type 2 and name 3 give 31 + 62 + 3 =
      // 96.
      return base.GetHashCode() 
        * 31 
        + Type.GetHashCode() 
        * 31 
        + (Name ?? string.Empty).GetHashCode();
    }
    #endregion
  }
}
