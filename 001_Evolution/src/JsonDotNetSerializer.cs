/*
 * Implements ISerializer by forwarding each call straight to Json.NET's JsonConvert with default
 * settings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evolution
{
    public class JsonDotNetSerializer : ISerializer
    {
        public string Serialize(object value, Type type)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public object Deserialize(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }

        /// <summary>
        /// Gives the same compact text as the non-generic overload, because prettyJson is not
        /// passed to JsonConvert.
        /// </summary>
        public string Serialize<T>(T value, bool prettyJson = false)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
