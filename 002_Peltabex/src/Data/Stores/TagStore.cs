/*
 * Fetches all tags as raw data and wraps it in a TagList.
 */
using Peltabex.Api;
using System.Threading.Tasks;

namespace Peltabex.Data.Stores
{
  public class TagStore : AbstractStore
  {
    public async Task<TagList> GetTagList()
    {
      var uri = Client.BuildUri("tags");
      var data = await Client.GetDataAsync(uri);
      return new TagList(data);
    }
  }
}
