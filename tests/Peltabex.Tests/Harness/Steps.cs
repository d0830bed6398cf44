// Steps many job tests share, through the screen as the user takes them.
namespace Peltabex.Tests
{
    public static class Steps
    {
        /// <summary>Welcome → Sign In → web address → Next; returns the email and password screen.</summary>
        public static string EnterAccount(this Phone phone, string subdomain)
        {
            phone.WaitFor("[Learn more]");
            phone.Tap("[Sign In]");
            phone.WaitFor("[Help finding your account]");
            phone.Type("your-account.example", subdomain);
            phone.Tap("[Next]");
            return phone.WaitFor("Password:");
        }

        /// <summary>EnterAccount → email, password → Sign In; returns the root tabs' screen.</summary>
        public static string SignIn(this Phone phone, string subdomain, string email, string password)
        {
            phone.EnterAccount(subdomain);
            phone.Type("Email:", email);
            phone.Type("Password:", password);
            phone.Tap("[Sign In]");
            return phone.WaitFor("Tab: tab_more");
        }
    }
}
