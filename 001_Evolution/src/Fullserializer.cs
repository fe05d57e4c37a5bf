using System;
using FullSerializer;

namespace Evolution
{
    public class Fullserializer : ISerializer
    {
        /// <summary>
        /// One shared serializer for every instance, so converters or settings added to it apply
        /// everywhere.
        /// </summary>
        public static readonly fsSerializer Internal = new fsSerializer();

        public string Serialize(object value, Type type)
        {
            fsData serialized;
            // serialize the data
            Internal.TrySerialize(type, value, out serialized).AssertSuccessWithoutWarnings();
            // emit the data via JSON
            return fsJsonPrinter.CompressedJson(serialized);
        }

        public string Serialize<T>(T value, bool prettyJson = false)
        {
            // step 1: serialize the data structure into fsData
            fsData data;
            fsResult r = Internal.TrySerialize(value, out data);
            if (r.Failed) throw r.AsException;

            //lets strip away the content thingy first

            if (data.IsDictionary)
                if (data.AsDictionary.ContainsKey("$content"))
                    data = data.AsDictionary["$content"];

            // step 2: serialize the fsData to JSON text
            if (!prettyJson) return fsJsonPrinter.CompressedJson(data);
            return fsJsonPrinter.PrettyJson(data);
        }

        public T Deserialize<T>(string json)
        {
            // Null or empty input gives default(T) instead of a parse error.
            if (string.IsNullOrEmpty(json))
                return default(T);

            // step 1: parse the JSON data
            fsData data;
            fsResult r = fsJsonParser.Parse(json, out data);
            if (r.Failed) throw r.AsException;

            // step 2: deserialize the data
            T deserialized = default(T);
            r = Internal.TryDeserialize(data, ref deserialized);
            if (r.Failed) throw r.AsException;

            return deserialized;
        }

        public object Deserialize(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            // step 1: parse the JSON data
            fsData data;
            fsResult r = fsJsonParser.Parse(json, out data);
            if (r.Failed) throw r.AsException;

            // step 2: deserialize the data
            object deserialized = Activator.CreateInstance(type);
            r = Internal.TryDeserialize(data, type, ref deserialized);
            if (r.Failed) throw r.AsException;

            return deserialized;
        }
    }
}
