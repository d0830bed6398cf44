/*
 * Entities that can produce their JSON as a string or as a JObject.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// Entity.
	/// </summary>
	public interface IEntity
	{
		string ToJsonString();
		JObject ToJsonData(bool expanded = true);
	}
}
