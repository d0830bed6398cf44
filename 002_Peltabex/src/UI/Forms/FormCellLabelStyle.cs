namespace Peltabex.UI.Forms
{
	/// <summary>
	/// <see cref="FormView"/> style to use for leading (left-aligned) labels.
	/// </summary>
	public enum FormCellLabelStyle
	{
		None,
		Horizontal,
		Vertical
	}
}
