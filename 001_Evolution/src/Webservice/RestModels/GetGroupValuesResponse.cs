/*
 * Group reply whose Pairs dictionary KeyValueService hands to its callers. Newtonsoft reads Pairs
 * through DictionaryOrEmptyArrayConverter instead of its default dictionary handling.
 */
using System.Collections.Generic;
using Evolution.Webservice.CustomConverters;
using Newtonsoft.Json;

namespace Evolution.Webservice.RestModels
{
    class GetGroupValuesResponse
    {
        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, string>))]
        public Dictionary<string, string> Pairs;
    }
}
