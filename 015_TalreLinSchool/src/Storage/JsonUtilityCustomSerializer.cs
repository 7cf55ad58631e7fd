/*
 * Turns objects into JSON text and back. Writing always goes through Unity's JsonUtility, and so
 * does reading for most types. Reading a DataPersistenceObjectModel instead goes to a dedicated
 * deserializer, which is handed a Newtonsoft serializer that reads embedded type names through a
 * restricting binder.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using Ralvania.Profiles;
using UnityEngine;
using VALROVIA.Persistence;
using DataPersistenceObjectModel = VALROVIA.Persistence.DataPersistenceObjectModel;

namespace TalreLin.School.Storage
{
    public class JsonUtilityCustomSerializer : ISerializor<string>
    {
        private JsonSerializer serializer;
        private JsonSerializer Serializer
        {
            get
            {
                // Built on first use and then reused, so every model read shares one configured
                // instance.
                if (serializer == null)
                {
                    var resolver = new DefaultContractResolver();
                    // Non-public members are added to the search, so private fields and properties
                    // take part alongside public ones.
                    resolver.DefaultMembersSearchFlags |= BindingFlags.NonPublic;

                    // With Auto, a type name is read only where the actual type differs from the
                    // declared one, and each such name passes through the binder.
                    var jsonSerializerSettings = new JsonSerializerSettings
                    {
                        ContractResolver = resolver,
                        TypeNameHandling = TypeNameHandling.Auto,
                        SerializationBinder = new OwnTypesBinder()
                    };

                    serializer = JsonSerializer.Create(jsonSerializerSettings);
                }

                return serializer;
            }
        }

        private readonly DataPersistenceObjectModelDeserializer DataModelDeserializer =
            new DataPersistenceObjectModelDeserializer();

        public string Serialize(object _obj)
        {
            return JsonUtility.ToJson(_obj);
        }

        public U Deserialize<U>(string _serialData)
        {
            // Only an exact match takes this path; any other type, derived ones included, goes to
            // JsonUtility.
            if (typeof(U) == typeof(DataPersistenceObjectModel))
            {
                // The cast goes through object because the compiler cannot convert straight to the
                // generic U.
                return (U) (object) DataModelDeserializer.Deserialize(_serialData, Serializer);
            }

            return JsonUtility.FromJson<U>(_serialData);
        }

        /// <summary>
        /// Embedded type names bind only to the program's own types: the profiles' and this app's.
        /// </summary>
        private class OwnTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                // A name from any other assembly throws here, so the whole read fails before that
                // type is created.
                if (type.Assembly != typeof(Profile).Assembly && type.Assembly != typeof(OwnTypesBinder).Assembly)
                {
                    throw new JsonSerializationException($"Type {typeName} is not one of the program's own");
                }

                return type;
            }
        }
    }
}
