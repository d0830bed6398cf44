/*
 * Plain types that Json.NET fills through their JsonProperty names. Country holds one country
 * record's name, codes, currency and nationality, and APIResultList<T> reads the items listed
 * under a response's "objects" key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Peltabex.Data
{
    public class Country
    {
        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("alpha2")]
        public String Alpha2 { get; set; }

        [JsonProperty("alpha3")]
        public String Alpha3 { get; set; }

        [JsonProperty("ioc")]
        public String IOC { get; set; }

        [JsonProperty("currency")]
        public String Currency { get; set; }

        [JsonProperty("nationality")]
        public String Nationality { get; set; }
    }

    public class APIResultList<T>
    {
        [JsonProperty("objects")]
        public List<T> Objects { get; set; }
    }
}
