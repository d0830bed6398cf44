namespace Peltabex
{
	/// <summary>
	/// Launch action phase.
	/// </summary>
	public enum LaunchActionPhase
	{
		Connected,
		Authenticated
	}
}
