/*
 * Contact list, either empty or filled from a JSON object by EntityList.LoadData.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
    public class ContactList : EntityList<Contact>
    {
        public ContactList() { }
        public ContactList(JObject data)
        {
            LoadData(data);
        }
    }
}
