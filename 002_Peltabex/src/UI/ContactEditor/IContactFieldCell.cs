using Peltabex.Data;

namespace Peltabex.UI.ContactEditor
{
	/// <summary>
	/// Editor for types of data associated with a contact.
	/// </summary>
	public interface IContactFieldCell
	{
		void Focus ();
		IField ToField();
	}
}
