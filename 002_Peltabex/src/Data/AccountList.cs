/*
 * Entity list of accounts, filled from a JSON object when one is given.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	public class AccountList : EntityList<Account>
	{
		public AccountList() : base() { }
		public AccountList(JObject data) : this()
		{
			if (data != null) LoadData(data);
		}
  }
}
