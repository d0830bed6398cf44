namespace Peltabex.Services
{
	/// <summary>
	/// Session unload reason.
	/// </summary>
	public enum SessionUnloadReason
	{
		SignOut,
		SwitchAccount
	}
}
