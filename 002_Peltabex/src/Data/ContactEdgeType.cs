namespace Peltabex.Data
{
	/// <summary>
	/// Contact edge type.
	/// </summary>
	public enum ContactEdgeType
	{
		People
	}
}
