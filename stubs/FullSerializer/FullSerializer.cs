// Stand-in for the FullSerializer library (only the members 001_Evolution/src/Fullserializer.cs calls);
// the JSON work is handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    /// <summary>The outcome of an operation: success, or a failure with its message.</summary>
    public struct fsResult
    {
        private readonly string _error;

        private fsResult(string error)
        {
            _error = error;
        }

        public static readonly fsResult Success = new fsResult(null);

        public static fsResult Fail(string error)
        {
            return new fsResult(error);
        }

        public bool Failed
        {
            get { return _error != null; }
        }

        public Exception AsException
        {
            get { return new Exception(_error ?? "fsResult has no error"); }
        }

        /// <summary>
        /// This stub never records warnings, so this throws only on failure; FullSerializer also
        /// throws when warnings are present.
        /// </summary>
        public fsResult AssertSuccessWithoutWarnings()
        {
            if (Failed) throw AsException;
            return this;
        }

        internal static fsResult Try(Action action)
        {
            try
            {
                action();
                return Success;
            }
            catch (JsonException e)
            {
                return Fail(e.Message);
            }
            catch (ArgumentException e)
            {
                return Fail(e.Message);
            }
        }
    }

    /// <summary>A parsed JSON value.</summary>
    public class fsData
    {
        internal readonly JToken Token;

        internal fsData(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }

        public bool IsDictionary
        {
            get { return Token.Type == JTokenType.Object; }
        }

        public Dictionary<string, fsData> AsDictionary
        {
            get { return ((JObject) Token).Properties().ToDictionary(p => p.Name, p => new fsData(p.Value)); }
        }
    }

    public class fsSerializer
    {
        private readonly JsonSerializer _json = JsonSerializer.CreateDefault();

        /// <summary>
        /// storageType is not used here; FullSerializer compares it with the instance's runtime
        /// type to decide whether to write a $type entry, which this stub never writes.
        /// </summary>
        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            fsData result = null;
            var r = fsResult.Try(() => result = new fsData(instance == null ? null : JToken.FromObject(instance, _json)));
            data = result;
            return r;
        }

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            return TrySerialize(typeof(T), instance, out data);
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            var result = instance;
            var r = fsResult.Try(() => result = data.Token.ToObject<T>(_json));
            instance = result;
            return r;
        }

        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            var value = result;
            var r = fsResult.Try(() => value = data.Token.ToObject(storageType, _json));
            result = value;
            return r;
        }
    }

    public static class fsJsonParser
    {
        public static fsResult Parse(string input, out fsData data)
        {
            fsData result = null;
            var r = fsResult.Try(() => result = new fsData(JToken.Parse(input)));
            data = result;
            return r;
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }

        public static string PrettyJson(fsData data)
        {
            return data.Token.ToString(Formatting.Indented);
        }
    }
}
