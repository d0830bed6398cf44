namespace Peltabex.UI.Contacts
{
	/// <summary>
	/// Renderer used when presenting a <see cref="IField"/> anywhere outside of
	/// a form.
	/// </summary>
	public interface IFieldRenderer
	{
		bool HasLabel { get; }
		string DisplayLabel { get; }
		string DisplayValue { get; }
	}
}
