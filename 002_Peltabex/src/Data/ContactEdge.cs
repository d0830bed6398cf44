/*
 * Reads the related-record summaries attached to a contact. Each JSON edge object becomes a
 * ContactEdge holding a type and a count, and these are collected in a ContactEdgeList that can
 * look up the People edge. Only the API name "people" maps to a known type; any other name gives a
 * null Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
    public class ContactEdge
    {
        public ContactEdgeType? Type { get; private set; }
        public int Count { get; private set; }

        public ContactEdge(JObject data)
        {
            JToken edgeValue;
            // Both keys are optional; a missing count stays 0, and a missing or unknown name
            // leaves Type null.
            if (data.TryGetValue("name", out edgeValue))
            {
                Type = ContactEdgeTypeExtensions.FromApiString(edgeValue.Value<string>());
            }
            if (data.TryGetValue("count", out edgeValue))
            {
                Count = edgeValue.Value<int>();
            }
        }

        public string Message
        {
            get
            {
                // Count 3 gives "Show all 3 People" and count 1 gives "Show 1 People"; a null Type
                // leaves the last word empty.
                var showAll = Count > 1 ? " all" : "";
                return string.Format("Show{0} {1} {2}", showAll, Count, Type.ToFriendlyString());
            }
        }
    }

    static class ContactEdgeTypeExtensions
    {
        public static ContactEdgeType? FromApiString(string value)
        {
            switch (value)
            {
                case "people":
                    return ContactEdgeType.People;

                default:
                    return null;
            }
        }

        public static string ToFriendlyString(this ContactEdgeType? edgeType)
        {
            switch (edgeType)
            {
                case ContactEdgeType.People:
                    return "People";

                default:
                    return null;
            }
        }
    }

    public class ContactEdgeList : List<ContactEdge>
    {
        public ContactEdgeList()
        {
        }

        public ContactEdgeList(JArray data)
        {
            // Every element must be a JSON object, or the cast throws InvalidCastException.
            for (int i = 0; i < data.Count; i++)
            {
                var edgeObj = new ContactEdge((JObject)data[i]);
                if (edgeObj != null)
                {
                    Add(edgeObj);
                }
            }
        }

        public bool HasPeople
        {
            // True only when a People edge exists and its count is above zero.
            get { return People != null && People.Count > 0; }
        }

        public ContactEdge People
        {
            get
            {
                return this.FirstOrDefault(e => e.Type == ContactEdgeType.People);
            }
        }
    }
}
