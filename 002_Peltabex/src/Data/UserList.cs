/*
 * A user list, empty or loaded from a JSON object.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
  public class UserList : EntityList<User>
  {
    public UserList()
    {
    }

    public UserList(JObject data)
    {
      LoadData(data);
    }
  }
}
