using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dramevio.Common.Utils
{
    /// <summary>
    /// JSON text to objects and back, through Json.NET. Reading throws on malformed JSON and on a missing
    /// required member. The dynamic form keeps concrete types written as "$type", found by name through TypeUtils
    /// whatever assembly name the text gives.
    /// </summary>
    public static class Json
    {
        private static readonly JsonSerializerSettings _dynamicSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new TypeUtilsBinder()
        };

        public static string SerializeToString(object o, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(o, prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T DeserializeFromString<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object DeserializeFromString(this string json, Type t)
        {
            return JsonConvert.DeserializeObject(json, t);
        }

        public static T DeserializeDynamicFromString<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _dynamicSettings);
        }

        private class TypeUtilsBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = TypeUtils.GetType(assemblyName == null ? typeName : typeName + ", " + assemblyName);
                if (type == null)
                {
                    throw new JsonSerializationException("Unknown type " + typeName);
                }
                return type;
            }
        }
    }
}
