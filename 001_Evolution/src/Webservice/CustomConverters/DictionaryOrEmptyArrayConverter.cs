using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evolution.Webservice.CustomConverters
{
    /// <summary>
    /// Reads a dictionary that the server sends as a JSON object, or as an empty array when it has
    /// no entries.
    /// </summary>
    public class DictionaryOrEmptyArrayConverter<TKey, TValue> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Dictionary<TKey, TValue>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
                return null;
            if (token.Type == JTokenType.Array)
                return new Dictionary<TKey, TValue>();
            return token.ToObject<Dictionary<TKey, TValue>>(serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
