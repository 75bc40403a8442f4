using System;
using System.Reflection;
using LitJson;
using Zenrilin.Model;

namespace Zenrilin.Support
{
    /// <summary>
    /// Reads server JSON into the model classes with LitJson. It runs on a worker thread (see
    /// ApiRequest.Send), so it must not touch any Unity API.
    /// </summary>
    public static class JsonParser
    {
        /// <summary>
        /// LitJson reads enums only from numbers and cannot build a StructWrapper at all, so every
        /// enum of the models gets importers once: from its name, and into a StructWrapper from a
        /// name or a number.
        /// </summary>
        static JsonParser()
        {
            MethodInfo register = typeof(JsonParser).GetMethod("RegisterEnum", BindingFlags.NonPublic | BindingFlags.Static);

            foreach (Type type in typeof(ApiResponse).Assembly.GetTypes())
            {
                if (type.IsEnum && !type.ContainsGenericParameters)
                {
                    register.MakeGenericMethod(type).Invoke(null, null);
                }
            }
        }

        private static void RegisterEnum<E>() where E : struct
        {
            JsonMapper.RegisterImporter<string, E>(name => (E)Enum.Parse(typeof(E), name));
            JsonMapper.RegisterImporter<string, StructWrapper<E>>(name => new StructWrapper<E>((E)Enum.Parse(typeof(E), name)));
            JsonMapper.RegisterImporter<int, StructWrapper<E>>(number => new StructWrapper<E>((E)Enum.ToObject(typeof(E), number)));
        }

        /// <summary>
        /// Null or empty text gives the default of T (null for classes), for example when a
        /// response has no "Player" header.
        /// </summary>
        public static T Parse<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            return JsonMapper.ToObject<T>(json);
        }
    }
}
