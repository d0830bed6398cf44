/*
 * Mutable holder of session fields read by Session's builder constructor; Accounts starts as an
 * empty list.
 */
namespace Peltabex.Data
{
    public class SessionBuilder : BaseBuilder
    {
        // Properties 
        public string Token { get; set; }
        public TwoFactorChallenge Challenge { get; set; }
        public AccountList Accounts { get; set; } = new AccountList();
    }
}
