/*
 * Holds an account's name, subdomain, logo URL and user, and moves them between a JSON object, an
 * AccountBuilder and the entity through the load overrides that the two public constructors call.
 * Each override first runs its base version, so shared entity fields travel with the account
 * fields. Equality and the hash cover the base entity plus all four properties.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Peltabex.Data
{
  public sealed class Account : Entity<AccountBuilder>,
      IEquatable<Account>
  {

    /// <summary>
    /// the account name
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// aka. Company name
    /// </summary>
    public string Subdomain { get; private set;  }

    /// <summary>
    /// the account's logo url
    /// </summary>
    public string LogoUrl { get; private set; }

    /// <summary>
    /// the current User account
    /// </summary>
    public User User { get; private set;  }

    /// <summary>
    /// Parameterless construction is private, so outside code must supply JSON or a builder.
    /// </summary>
    private Account() { }

    #region Populating from JSON object

    public Account(JObject data) { LoadFromData(data); }

    protected override void LoadFromData(JObject data)
    {
      base.LoadFromData(data);
      // The base load still runs on null input, and the account fields are then left unset.
      if (data == null) return;

      Name = data.Value<string>("name");
      Subdomain = data.Value<string>("subdomain");
      LogoUrl = data.Value<string>("logo_url");

      // A User is created even when the key is missing: Newtonsoft's Value then returns null, and
      // that null goes to the User constructor.
      User = new User(data.Value<JObject>("user"));
    }

    protected override void LoadToData(JObject data)
    {
      base.LoadToData(data);

      // Writes the fixed type tag, as the other entities do with their own names, such as
      // collection and comment.
      data["object"] = "account";
      data["name"] = Name;
      data["subdomain"] = Subdomain;
      data["logo_url"] = LogoUrl;

      // A builder load with no User set writes a JSON null.
      data["user"] = User?.ToJsonData(true);
    }

    #endregion

    #region Populating from [builder] object

    public Account(AccountBuilder builder) { LoadFromBuilder(builder); }

    protected override void LoadFromBuilder(AccountBuilder builder)
    {
      base.LoadFromBuilder(builder);

      Name = builder.Name;
      Subdomain = builder.Subdomain;
      LogoUrl = builder.LogoUrl;

      User = builder.User;
    }

    protected override void LoadToBuilder(AccountBuilder builder)
    {
      base.LoadToBuilder(builder);

      builder.Name = Name;
      builder.Subdomain = Subdomain;
      builder.LogoUrl = LogoUrl;

      builder.User = User;
    }
    #endregion

    protected override void DebugAnnotations(List<string> annotations)
    {
      base.DebugAnnotations(annotations);

      annotations.Add($"{nameof(Name)}={Name}");
      annotations.Add($"{nameof(Subdomain)}={Subdomain}");
      annotations.Add($"{nameof(LogoUrl)}={LogoUrl}");
      annotations.Add($"{nameof(User)}={User?.ToString()}");

    }

    public bool Equals(Account other)
    {
      if (other == null) return false;
      // The static Equals on User handles a null on either side, so two accounts without users
      // compare equal.
      return base.Equals(other)
        && string.Equals(Name, other.Name)
        && string.Equals(Subdomain, other.Subdomain)
        && string.Equals(LogoUrl, other.LogoUrl)
        && Equals(User, other.User);
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      var other = obj as Account;
      if (other == null) return false;
      return Equals(other);
    }
    /// <summary>
    /// Each part is multiplied by 31 once and then summed, not chained. For base 1, name 2,
    /// subdomain 3, logo 4 and user 5 this gives 31 + 62 + 93 + 124 + 5 = 315. Null strings hash as
    /// the empty string, and a null User hashes as User.Empty.
    /// </summary>
    public override int GetHashCode()
      => base.GetHashCode() * 31 
        + (Name ?? string.Empty).GetHashCode() * 31
        + (Subdomain ?? string.Empty).GetHashCode() * 31
        + (LogoUrl ?? string.Empty).GetHashCode() * 31
        + (User ?? Data.User.Empty).GetHashCode();
  }
}
