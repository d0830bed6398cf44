/*
 * States of the app's link to the API, from uninitialized through specific failures.
 */
namespace Peltabex.Services
{
	/// <summary>
	/// Connection status.
	/// </summary>
	public enum ConnectionStatus
	{
		Uninitialized,
		Connected,
		NoNetwork,
		NetworkError,
		ApiMaintenance,
		ApiDeprecated,
		UnknownError
	}
}
