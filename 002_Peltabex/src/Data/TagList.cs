/*
 * Holds tags read from the objects array of a response, writes them back as name objects, and
 * joins their names with commas for a query string parameter. Entries without a name are dropped
 * during loading.
 */
using System.Collections.Generic;
using System.Text;


using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
    /// <summary>
    /// Tag list.
    /// </summary>
    public class TagList : List<Tag>
    {
        public TagList() : base() { }

        public TagList(JObject data) : base()
        {
            JToken arrayObj;
            // A response without an objects key leaves the list empty.
            if (data.TryGetValue("objects", out arrayObj))
            {
                LoadFromData((JArray)arrayObj);
            }
        }

        public void LoadFromData(JArray array)
        {
            foreach (var obj in array)
            {
                var tagName = obj.Value<string>("name");
                // Skips entries whose name is missing or empty, so only named tags are added.
                if (!string.IsNullOrEmpty(tagName))
                {
                    Add(new Tag
                    {
                        Name = obj.Value<string>("name")
                    });
                }
            }
        }

        public void LoadToData(JArray array)
        {
            foreach (Tag tag in this)
            {
                var jsonData = new JObject();
                tag.LoadToData(jsonData);
                array.Add(jsonData);
            }
        }

        public string SerializeQuery()
        {
            var builder = new StringBuilder();

            // Puts a comma before every tag but the first: tags a and b give a,b; an empty list
            // gives an empty string.
            for (var i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(",");
                }

                builder.Append(this[i].SerializeQuery());
            }

            return builder.ToString();
        }
    }
}
