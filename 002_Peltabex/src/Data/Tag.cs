using Newtonsoft.Json.Linq;
using Peltabex.Lib;

namespace Peltabex.Data
{
    /// <summary>
    /// Tag.
    /// </summary>
    public class Tag : IKeyable
    {
        // Properties
        public string Name { get; set; }

        // IKeyable
        public string Key { get { return "Tag:" + Name; } }

        /// <summary>
        /// Serializes this instance for use in a query string parameter.
        /// </summary>
        /// <returns>The query.</returns>
        public string SerializeQuery()
        {
            // The raw name is used unencoded; the caller must escape it for a URL.
            return Name;
        }

        // API

        public void LoadToData(JObject data)
        {
            // Only the name is sent, so a tag round-trips purely by name.
            data["name"] = Name;
        }
    }
}
