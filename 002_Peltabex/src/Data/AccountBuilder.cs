namespace Peltabex.Data
{
  /// <summary>
  /// All properties are mutable so they can be set one by one before they are passed to the Account
  /// constructor.
  /// </summary>
  public class AccountBuilder : BaseBuilder
  {

    /// <summary>
    /// the account name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// aka. Company name
    /// </summary>
    public string Subdomain { get; set; }

    /// <summary>
    /// the account's logo url
    /// </summary>
    public string LogoUrl { get; set; }

    /// <summary>
    /// the current User account
    /// </summary>
    public User User { get; set; }


  }
}
