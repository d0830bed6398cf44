namespace Peltabex.Data
{
	public enum Visibility
	{
		/// <summary>
		/// Zero value, so a value that fails to parse falls back to Unknown.
		/// </summary>
		Unknown, // default - in case parse service doesn't get the right value.
		Private,
		Everyone,
	}
}
