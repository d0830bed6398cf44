/*
 * A user entity with read-only properties that loads from a builder or JSON and writes back to
 * either, field by field after the base entity's own fields. Seven string fields make up a user;
 * equality compares the base entity and all seven, and the hash uses the same fields. A shared
 * Empty instance has every field null.
 */
using Peltabex.Lib;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Peltabex.Data
{
  public sealed class User : Entity<UserBuilder>, System.IEquatable<User>, IActor
  {
    public string FirstName { get; private set; }
    public string LastName { get; private set; }
    public string FriendlyName { get; private set; }
    public string Initials { get; private set; }
    public string AvatarUrl { get; private set; }
    public string DropboxAddress { get; private set; }
    public string EmailAddress { get; private set; }

    public string FullName
    {
      // Trimmed so a missing part leaves no stray space: a first name of "Sam" with a null last
      // name gives "Sam", and both null give an empty string.
      get { return string.Format("{0} {1}", FirstName, LastName).Trim(); }
    }
    public string DisplayName
    {
      get { return FriendlyName; }
    }

    /// <summary>
    /// Built by the private constructor, so every field is null.
    /// </summary>
    public static readonly User Empty = new User();

    private User()
    {
      // This is intentional - private constructor with no data, used to create empty / blank Users
    }

    public User(UserBuilder builder)
    {
      LoadFromBuilder(builder);
    }

    protected override void LoadFromBuilder(UserBuilder builder)
    {
      base.LoadFromBuilder(builder);
      FirstName = builder.FirstName;
      LastName = builder.LastName;
      FriendlyName = builder.FriendlyName;
      Initials = builder.Initials;
      AvatarUrl = builder.AvatarUrl;
      DropboxAddress = builder.DropboxAddress;
      EmailAddress = builder.EmailAddress;
    }

    protected override void LoadToBuilder(UserBuilder builder)
    {
      base.LoadToBuilder(builder);
      builder.FirstName = FirstName;
      builder.LastName = LastName;
      builder.FriendlyName = FriendlyName;
      builder.Initials = Initials;
      builder.AvatarUrl = AvatarUrl;
      builder.DropboxAddress = DropboxAddress;
      builder.EmailAddress = EmailAddress;
    }

    public User(JObject data)
    {
      LoadFromData(data);
    }

    protected override void LoadFromData(JObject data)
    {
      base.LoadFromData(data);
      // A null object stops here, after the base call, leaving this class's fields null.
      if (data == null) return;
      FirstName = data.Value<string>("first_name");
      LastName = data.Value<string>("last_name");
      FriendlyName = data.Value<string>("friendly_name");
      Initials = data.Value<string>("initials");
      AvatarUrl = data.Value<string>("avatar_url");
      DropboxAddress = data.Value<string>("dropbox_address");
      EmailAddress = data.Value<string>("email_address");
    }

    protected override void LoadToData(JObject data)
    {
      base.LoadToData(data);
      // Marks the object kind as user in the written JSON.
      data["object"] = "user";
      data["first_name"] = FirstName;
      data["last_name"] = LastName;
      data["friendly_name"] = FriendlyName;
      data["initials"] = Initials;
      data["avatar_url"] = AvatarUrl;
      data["dropbox_address"] = DropboxAddress;
      data["email_address"] = EmailAddress;
    }

    protected override void DebugAnnotations(List<string> annotations)
    {
      base.DebugAnnotations(annotations);
      annotations.Add("FirstName=" + FirstName);
      annotations.Add("LastName=" + LastName);
      annotations.Add("FriendlyName=" + FriendlyName);
      annotations.Add("Initials=" + Initials);
      annotations.Add("AvatarUrl=" + AvatarUrl);
      annotations.Add("DropboxAddress=" + DropboxAddress);
      annotations.Add("EmailAddress=" + EmailAddress);
    }

    public string SubjectDescription
    {
      get { return DisplayName; }
    }

    /// <summary>
    /// A user with ID 7 gives "User:7".
    /// </summary>
    public string Key => "User:" + ID;


    /// <summary>
    /// string.Equals compares ordinally and treats two nulls as equal, but a null and an empty
    /// string as different.
    /// </summary>
    public bool Equals(User other)
    {
      if (other == null) return false;
      return base.Equals(other) &&
        string.Equals(FirstName, other.FirstName) &&
        string.Equals(LastName, other.LastName) &&
        string.Equals(FriendlyName, other.FriendlyName) &&
        string.Equals(Initials, other.Initials) &&
        string.Equals(AvatarUrl, other.AvatarUrl) &&
        string.Equals(DropboxAddress, other.DropboxAddress) &&
        string.Equals(EmailAddress, other.EmailAddress);
    }

    // ReSharper disable once RedundantOverridenMember
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      // A non-User object fails the cast and gives false.
      var user = obj as User;
      if (user == null) return false;
      return Equals(user);
    }

    public override int GetHashCode()
    {
      // Null fields hash as the empty string, so no field throws; a null and an empty field hash
      // alike, which equality still tells apart. Every term but the last is multiplied by 31 and
      // the terms are summed, wrapping on overflow unless checked arithmetic is on.
      return base.GetHashCode() * 31 +
        (FirstName ?? string.Empty).GetHashCode() * 31 +
        (LastName ?? string.Empty).GetHashCode() * 31 +
        (FriendlyName ?? string.Empty).GetHashCode() * 31 +
        (Initials ?? string.Empty).GetHashCode() * 31 +
        (AvatarUrl ?? string.Empty).GetHashCode() * 31 +
        (DropboxAddress ?? string.Empty).GetHashCode() * 31 +
        (EmailAddress ?? string.Empty).GetHashCode();
    }
  }
}
