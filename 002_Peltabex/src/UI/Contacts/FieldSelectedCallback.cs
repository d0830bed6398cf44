using Peltabex.Data;

namespace Peltabex.UI.Contacts
{
	/// <summary>
	/// Called when a field has been selected.
	/// </summary>
	internal delegate void FieldSelectedCallback (object sender, IField field);
}
