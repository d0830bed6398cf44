namespace Peltabex.UI.Forms
{
	/// <summary>
	/// <see cref="FormView"/> style to use for trailing (right-aligned) accessories.
	/// </summary>
	public enum FormCellAccessoryStyle
	{
		None,
		RemoveButton
	}
}
