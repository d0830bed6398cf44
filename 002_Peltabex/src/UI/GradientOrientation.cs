namespace Peltabex.UI
{
	/// <summary>
	/// Gradient orientation.
	/// </summary>
	public enum GradientOrientation
	{
		Vertical,
		Horizontal
	}
}
