using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using UnityEngine;
using VALROVIA.Persistence;
using DataPersistenceObjectModel = VALROVIA.Persistence.DataPersistenceObjectModel;

namespace TalreLin.School.Storage
{
    /// <summary>
    /// Writes with Unity's JsonUtility. Reads DataPersistenceObjectModel through Json.NET and every
    /// other type through JsonUtility.
    /// </summary>
    public class JsonUtilityCustomSerializer : ISerializor<string>
    {
        private JsonSerializer serializer;
        private JsonSerializer Serializer
        {
            get
            {
                // Created lazily on first use, then reused.
                if (serializer == null)
                {
                    var resolver = new DefaultContractResolver();
                    // Also binds non-public members, matching the private serialized fields
                    // JsonUtility writes.
                    resolver.DefaultMembersSearchFlags |= BindingFlags.NonPublic;

                    var jsonSerializerSettings = new JsonSerializerSettings
                    {
                        ContractResolver = resolver,
                        TypeNameHandling = TypeNameHandling.Auto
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
            if (typeof(U) == typeof(DataPersistenceObjectModel))
            {
                return (U) (object) DataModelDeserializer.Deserialize(_serialData, Serializer);
            }

            return JsonUtility.FromJson<U>(_serialData);
        }
    }
}
