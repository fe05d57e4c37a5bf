// Stand-in for the Prime31 JSON helpers (toJson / dictionaryFromJson), handing the work on to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prime31
{
    public static class JsonExtensions
    {
        public static string toJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        // Integers come back as int; text that is not a JSON object gives null.
        public static Dictionary<string, object> dictionaryFromJson(this string json)
        {
            JObject parsed;
            try
            {
                parsed = JToken.Parse(json) as JObject;
            }
            catch (JsonReaderException)
            {
                return null;
            }
            if (parsed == null)
                return null;
            var result = new Dictionary<string, object>();
            foreach (var property in parsed.Properties())
                result[property.Name] = property.Value.Type == JTokenType.Integer ? property.Value.ToObject<int>() : property.Value.ToObject<object>();
            return result;
        }
    }
}
