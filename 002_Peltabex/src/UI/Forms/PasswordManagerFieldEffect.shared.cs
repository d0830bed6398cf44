using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    /// <summary>
    /// Lets shared views attach the platform effect registered as Peltabex.PasswordManagerField.
    /// </summary>
    public class PasswordManagerFieldEffect : RoutingEffect
    {
        public PasswordManagerFieldEffect() : base("Peltabex.PasswordManagerField") {}
    }
}
