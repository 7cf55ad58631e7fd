/*
 * Serializes with Newtonsoft.Json, including non-public members, and writes type names where a
 * runtime type differs from the declared one. Deserialization uses a binder that admits only an
 * allowed set of types. Both directions have a string overload and a text-stream overload sharing
 * one static contract resolver, while settings are rebuilt on each call. Read failures are logged
 * through Unity's Debug and rethrown. Beautify and Minify reformat JSON text without binding it to
 * types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace VALROVIA.Persistence
{
    public class JsonSerializor : ISerializor<string>
    {
        public bool IndentSerialization = false;

        /// <summary>
        /// Shared across calls and instances, since DefaultContractResolver caches the contract it
        /// builds for each type.
        /// </summary>
        private static readonly IContractResolver contractResolver = InitializeSharedContractResolver();

        private static IContractResolver InitializeSharedContractResolver()
        {
            var cr = new DefaultContractResolver();
            // private
            cr.DefaultMembersSearchFlags |= BindingFlags.NonPublic;
            return cr;
        }

        public string Serialize(object _obj)
        {
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                TypeNameHandling = TypeNameHandling.Auto,
            };

            var format = IndentSerialization ?
                         Formatting.Indented :
                         Formatting.None;
            return JsonConvert.SerializeObject(_obj, format, serializerSettings);
        }

        public void Serialize(object _obj, TextWriter _textWriter)
        {
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                TypeNameHandling = TypeNameHandling.Auto,
            };

            var format = IndentSerialization ?
                         Formatting.Indented :
                         Formatting.None;

            var serializer = JsonSerializer.Create(serializerSettings);
            serializer.Serialize(_textWriter, _obj);
        }

        public U Deserialize<U>(TextReader _textReader)
        {
            try
            {
                var serializerSettings = new JsonSerializerSettings
                {
                    ContractResolver = contractResolver,
                    TypeNameHandling = TypeNameHandling.Auto,
                    SerializationBinder = SaveTypeBinder.For<U>(),
                };

                using (JsonReader reader = new JsonTextReader(_textReader))
                {
                    // Disposing the JsonTextReader by default also closes the TextReader passed
                    // in.
                    return JsonSerializer.Create(serializerSettings).Deserialize<U>(reader);
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("Deserialization exception : Data : " + exception);
                throw exception;
            }
        }

        public U Deserialize<U>(string _serialData)
        {
            try
            {
                var serializerSettings = new JsonSerializerSettings
                {
                    ContractResolver = contractResolver,
                    TypeNameHandling = TypeNameHandling.Auto,
                    SerializationBinder = SaveTypeBinder.For<U>(),
                };

                return JsonConvert.DeserializeObject<U>(_serialData, serializerSettings);
            }
            catch (Exception exception)
            {
                // The log line includes the whole input text.
                Debug.LogError("Deserialization exception : Data : " + _serialData + " " + exception);
                throw exception;
            }
        }

        /// <summary>
        /// Resolves $type names as usual, then rejects any type outside the allowed set with a
        /// JsonSerializationException.
        /// </summary>
        private sealed class SaveTypeBinder : DefaultSerializationBinder
        {
            private readonly Assembly[] allowedAssemblies;

            public SaveTypeBinder(params Assembly[] _allowedAssemblies)
            {
                allowedAssemblies = _allowedAssemblies;
            }

            /// <summary>
            /// When U lives in the same core library as object, that library is not added. So
            /// For&lt;int&gt;() allows only this assembly, while
            /// For&lt;DataPersistenceObjectModel&gt;() allows this assembly plus the model's.
            /// </summary>
            public static SaveTypeBinder For<U>() => typeof(U).Assembly == typeof(object).Assembly
                ? new SaveTypeBinder(typeof(JsonSerializor).Assembly)
                : new SaveTypeBinder(typeof(JsonSerializor).Assembly, typeof(U).Assembly);

            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                    throw new JsonSerializationException("Type not permitted in save data: " + typeName);
                return type;
            }

            private bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively: int[][] passes because int
                // is primitive.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                // Every type argument must pass, and the open definition must come from an allowed
                // assembly or from System.Collections.Generic. List<int> passes; List<DateTime>
                // fails because DateTime is neither primitive nor in an allowed assembly.
                if (type.IsGenericType)
                {
                    foreach (var arg in type.GetGenericArguments())
                        if (!IsAllowed(arg))
                            return false;
                    var definition = type.GetGenericTypeDefinition();
                    return Array.IndexOf(allowedAssemblies, definition.Assembly) >= 0 ||
                           definition.Namespace == "System.Collections.Generic";
                }
                // Non-generic types pass only if they are primitive, string, or from an allowed
                // assembly, so decimal and DateTime are rejected.
                return type.IsPrimitive || type == typeof(string) ||
                       Array.IndexOf(allowedAssemblies, type.Assembly) >= 0;
            }
        }

        public string Beautify(string minifiedJSON)
        {
            // Parsing checks the text first; invalid JSON throws JsonReaderException.
            return JToken.Parse(minifiedJSON).ToString(Formatting.Indented);
        }

        public string Minify(string beautifiedJSON)
        {
            return JToken.Parse(beautifiedJSON).ToString(Formatting.None);
        }
    }
}
