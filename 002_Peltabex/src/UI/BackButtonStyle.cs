namespace Peltabex.UI
{
    /// <summary>
    /// Back button style.
    /// 
    /// - Default uses platform rules, which is to show whatever the
    /// system gives as a back button based on its navigation stack.
    /// 
    /// - None ensures no back button is shown.
    /// </summary>
    public enum BackButtonStyle
	{
		Default,
		None,
        Chevron,
        Cancel
	}

}
