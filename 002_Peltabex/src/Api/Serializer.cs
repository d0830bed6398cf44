using Peltabex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace Peltabex.Api
{
	/// <summary>
	/// Serializer.
	/// </summary>

	public static class Serializer
	{
		/// <summary>
		/// Initializes the <see cref="Serializer"/> class.
		/// </summary>
		// This is a place to define default Json formatting for Newtonsoft.
		static Serializer ()
		{
			// Setting the global defaults means every JsonConvert call in the process, not just
			// this class, writes snake_case names.
			JsonConvert.DefaultSettings = () => new JsonSerializerSettings () {
				ContractResolver = new DefaultContractResolver () {
					NamingStrategy = new SnakeCaseNamingStrategy ()
				}
			};
		}
		public static string Serialize(object obj)
		{
			object result = obj;
			// Entities are turned into their expanded JSON form first, so the entity decides its
			// own wire shape.
			if (obj is IEntity) {
				result = (obj as IEntity).ToJsonData (expanded: true);
			}

			return JsonConvert.SerializeObject (result);
		}
	}
}
