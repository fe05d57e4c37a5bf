/*
 * Converts objects to and from JSON strings, by generic type or runtime Type.
 */
using System;

namespace Evolution
{
    public interface ISerializer
    {
        string Serialize(object value, Type type);
        T Deserialize<T>(string json);
        object Deserialize(string json, Type type);
        string Serialize<T>(T value, bool prettyJson = false);
    }
}
