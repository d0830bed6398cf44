/*
 * Gives stores one static Client, read afresh on each access.
 */
using Peltabex.Api;

namespace Peltabex.Data.Stores
{
  public abstract class AbstractStore
  {
    protected static Client Client
    {
      get { return App.ApiManager.UserClient; }
    }
  }
}
