/*
 * Mutable carrier for the seven user fields, read by the User constructor and filled by
 * LoadToBuilder.
 */
namespace Peltabex.Data
{
  public class UserBuilder : BaseBuilder
  {
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string FriendlyName { get; set; }
    public string Initials { get; set; }
    public string AvatarUrl { get; set; }
    public string DropboxAddress { get; set; }
    public string EmailAddress { get; set; }
  }
}
