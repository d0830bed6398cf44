namespace Peltabex.Lib
{
	/// <summary>
	/// Font awesome icon definitions.
	/// </summary>
	public static class FontAwesome
	{
		/// <summary>
		/// http://fortawesome.github.io/Font-Awesome/icon/square-o/
		/// </summary>
		public const string SquareO = "\uF096";

		/// <summary>
		/// http://fortawesome.github.io/Font-Awesome/icon/check-square-o/
		/// </summary>
 		public const string CheckSquareO = "\uF046";

		/// <summary>
		/// http://fortawesome.github.io/Font-Awesome/icon/plus/
		/// </summary>
		public const string Plus = "\uF067";
	}
}
