/*
 * Names what started an authentication request, such as a restore or a sign-in.
 */
namespace Peltabex.Api
{
	public enum AuthRequestSource
	{
		RestoreFromToken,
		RestoreFromGuestPass,
		RestoreFromDebugToken,
		SignIn,
		SignUpGuestPass,
		SwitchAccount
	}
}
