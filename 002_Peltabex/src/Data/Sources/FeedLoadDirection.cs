namespace Peltabex.Data.Sources
{
	/// <summary>
	/// Direction in which a feed loads more items.
	/// </summary>
	public enum FeedLoadDirection
	{
		/// <summary>
		/// The values carry a sign: forward is positive, reverse negative, and both is zero.
		/// </summary>
		Forward = 1,
		Both = 0,
		Reverse = -1
	}
}
