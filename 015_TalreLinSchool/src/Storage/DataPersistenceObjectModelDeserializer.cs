/*
 * Rebuilds a DataPersistenceObjectModel with Json.NET from JSON that stores keys, value ids and a
 * separate table of typed references. It resolves each value's type from its class, namespace and
 * assembly names against the loaded assemblies. For profile manager, progression and sticker
 * instance state it rewrites the JSON first: it inlines referenced objects with a leading $type
 * property, drops invalid profiles, flattens sticker positions and parses component data strings.
 * It then converts each entry with the caller's serializer. Deserialize turns any failure into an
 * empty model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ralvania.Profiles;
using Ralvania.Profiles.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using TalreLin.School.Core.Progression;
using TalreLin.School.Stickers;
using VALROVIA.Core;
using VALROVIA.Persistence;
using static VALROVIA.Persistence.FileBaseDataStorage;
using DataPersistenceObjectModel = VALROVIA.Persistence.DataPersistenceObjectModel;

namespace TalreLin.School.Storage
{
    public class DataPersistenceObjectModelDeserializer
    {
        /// <summary>
        /// One entry of the references table: class name, namespace, assembly simple name and the
        /// raw data token.
        /// </summary>
        private class JReference
        {
            public string type;
            public string ns;
            public string asm;
            public JToken data;

            /// <summary>
            /// '/' becomes '+', the nested-type separator that Assembly.GetType expects; for
            /// example ns "A.B" with type "Outer/Inner" gives "A.B.Outer+Inner".
            /// </summary>
            public string FullyQualifiedTypeName => (string.IsNullOrEmpty(ns) ? type : ns + "." + type).Replace('/', '+');

            public string FullyQualifiedTypeNameWithAssembly => FullyQualifiedTypeName + ", " + asm;

            /// <summary>
            /// When either name is missing, the entry is resolved to void and stored as null.
            /// </summary>
            public bool RequiresNullType => string.IsNullOrEmpty(asm) || string.IsNullOrEmpty(type);
            /// <summary>
            /// Reported only when exactly one name is missing; both null, or both empty, counts as
            /// a plain null entry and is not logged.
            /// </summary>
            public bool InvalidTypeDefinition => (string.IsNullOrEmpty(asm) || string.IsNullOrEmpty(type)) && type != asm;


            public override string ToString() => FullyQualifiedTypeNameWithAssembly;
        }

        /// <summary>
        /// The exact "FullName, AssemblyName" string that an inlined profile's $type must equal to
        /// be kept.
        /// </summary>
        private static readonly string profileTypeWithAssembly = $"{typeof(Profile).FullName}, {typeof(Profile).Assembly.GetName().Name}";

        public DataPersistenceObjectModel Deserialize(string jsonUtilityJson, JsonSerializer jsonSerializer)
        {
            try
            {
                return DeserializeInternal(jsonUtilityJson, jsonSerializer);
            }
            catch (Exception e)
            {
                Debug.Log("Couldn't parse json, falling back to empty model.");
                Debug.LogException(e);
                return new DataPersistenceObjectModel();
            }
        }

        private static DataPersistenceObjectModel DeserializeInternal(string jsonUtilityJson, JsonSerializer jsonSerializer)
        {
            var jsonObject = JObject.Parse(jsonUtilityJson);

            var assemblyMap = GetAssemblyMap();

            // dataKeys and dataValues are parallel: the key at position i takes the reference
            // whose id is dataValues[i].
            var dataKeys = jsonObject["dataKeys"].Select(t => (string)t).ToArray();
            var dataValues = jsonObject["dataValues"].Select(t => (int)t["id"]).ToArray();

            // Reference ids are hex property names, so "1a" maps to 26; the "version" property is
            // not a reference and is skipped.
            var references = jsonObject["references"]
                .Select(token => (JProperty)token)
                .Where(property => property.Name != "version")
                .ToDictionary(property => ParseReferenceId(property.Name), property => new JReference
                {
                    type = (string)property.Value["type"]["class"],
                    ns = (string)property.Value["type"]["ns"],
                    asm = (string)property.Value["type"]["asm"],
                    data = property.Value["data"]
                });

            var model = new DataPersistenceObjectModel();
            var data = model.GetData();

            var index = 0;
            foreach (var key in dataKeys)
            {
                var dataReference = references[dataValues[index]];

                // An unknown assembly name also falls back to void, so that key is stored as null.
                var dataType = dataReference.RequiresNullType || !assemblyMap.TryGetValue(dataReference.asm, out var dataAssembly)
                    ? typeof(void)
                    :  dataAssembly.GetType(dataReference.FullyQualifiedTypeName);
                
                if (dataReference.InvalidTypeDefinition)
                {
                    Debug.LogException(new FormatException($"Key {key} with invalid type definition. Asm: {dataReference.asm}, type: {dataReference.type}"));
                }
                
                if (dataType == typeof(ProfileManagerState))
                {
                    // The current profile id is read before the profiles are filtered, so it can
                    // be repointed if its profile gets dropped.
                    var current = dataReference.data.HasValues && dataReference.data["current"] != null
                        ? (string)dataReference.data["current"]
                        : null;
                    
                    if (dataReference.data.HasValues && dataReference.data["profileMapValues"] != null)
                    {
                        var profileMapValues = dataReference.data["profileMapValues"] as JArray;
                        InlineSerializedReferences(profileMapValues, references);

                        var updatedCurrent = EnsureCorrectProfileValues(profileMapValues, current);
                        if (updatedCurrent != current)
                        {
                            // Written back only when it changed; when no profile survives, the
                            // empty-string result replaces the id.
                            dataReference.data["current"] = updatedCurrent;
                        }
                    }
                }
                else if (dataType == typeof(ProgressionStatus))
                {
                    if (dataReference.data.HasValues && dataReference.data["progressionValues"] != null)
                    {
                        InlineSerializedReferences((JArray) dataReference.data["progressionValues"], references);
                    }
                }
                else if (dataType == typeof(StickerInstanceManagerState))
                {
                    if (dataReference.data.HasValues && dataReference.data["instances"] != null)
                    {
                        foreach (var instanceToken in (JArray)dataReference.data["instances"])
                        {
                            // Position x and y are copied up to the instance itself; the nested
                            // position object stays in place.
                            var positionToken = instanceToken["position"];
                            var positionXToken = positionToken["x"];
                            var positionYToken = positionToken["y"];
                            instanceToken["x"] = positionXToken;
                            instanceToken["y"] = positionYToken;

                            // Each component's data is a JSON string plus a dataType name; it is
                            // parsed, tagged with $type in Assembly-CSharp and collected into a
                            // new components array.
                            var componentDatasToken = (JArray) instanceToken["componentDatas"];
                            var jsonComponents = new JArray();
                            instanceToken["components"] = jsonComponents;

                            foreach (var componentDataToken in componentDatasToken)
                            {
                                var componentDataJson =
                                    JObject.Parse(((string)componentDataToken["data"]));
                                AddTypeProperty(componentDataJson,
                                    $"{((string) componentDataToken["dataType"])}, {"Assembly-CSharp"}");

                                jsonComponents.Add(componentDataJson);
                            }
                        }
                    }
                }
                
                // Skip unknown or ignored key
                if (dataType == typeof(void))
                {
                    // The key stays in the model with a null value, which CheckConsistency later
                    // reports as a null-key error for listed keys; index must still advance to
                    // keep the arrays aligned.
                    data[key] = null;
                    index++;
                    continue;
                }

                data[key] = dataReference.data.ToObject(dataType, jsonSerializer);
                    
                index++;
            }

            return model;
        }

        /// <summary>
        /// Keyed by simple name, which is what the asm field holds; dynamic assemblies are skipped,
        /// and the first assembly seen with a given name wins.
        /// </summary>
        private static Dictionary<string, Assembly> GetAssemblyMap()
        {
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            var assemblyMap = new Dictionary<string, Assembly>();
            foreach (var Assembly in allAssemblies)
            {
                if (Assembly.IsDynamic)
                {
                    continue;
                }

                var assemblyName = Assembly.GetName().Name;
                if (!assemblyMap.ContainsKey(assemblyName))
                {
                    assemblyMap[assemblyName] = Assembly;
                }
            }

            return assemblyMap;
        }

        /// <summary>
        /// Removes every entry whose $type is not exactly a Profile and returns the id to make
        /// current. It returns current if that profile survives, else the first surviving id, else
        /// an empty string. For example, with [X bad, B, C] and current "X", X is removed and "B"
        /// is returned.
        /// </summary>
        private static string EnsureCorrectProfileValues(JArray profileMapValues, string current)
        {
            var updatedCurrent = string.Empty;
            for (var i = 0; i < profileMapValues.Count; i++)
            {
                var profileMap = profileMapValues[i];
                if (!profileMap.HasValues ||
                    profileMap["$type"] == null || (string) profileMap["$type"]! != profileTypeWithAssembly)
                {
                    // i is decremented after RemoveAt so the element that shifts into slot i is
                    // still checked.
                    profileMapValues.RemoveAt(i);
                    i--;
                    continue;
                }

                if ((string) profileMap["id"] == current)
                {
                    updatedCurrent = (string) profileMap["id"];
                }
                else if (string.IsNullOrEmpty(updatedCurrent))
                {
                    updatedCurrent = (string) profileMap["id"];
                }
            }

            return updatedCurrent;
        }

        /// <summary>
        /// Each element holds only {"id": n}; it is replaced in place by that reference's data,
        /// with $type added first when the data has values.
        /// </summary>
        private static void InlineSerializedReferences(JArray serializedReferences,
            IReadOnlyDictionary<int, JReference> referenceMap)
        {
            for (var i = 0; i < serializedReferences.Count; i++)
            {
                var reference = referenceMap[ParseSerializedReferenceId(serializedReferences[i])];

                if (reference.data.HasValues)
                {
                    AddTypeProperty((JContainer) reference.data, reference.FullyQualifiedTypeNameWithAssembly);
                }

                serializedReferences[i] = reference.data;
            }
        }

        private static int ParseReferenceId(string id) => int.Parse(id, NumberStyles.HexNumber);
        private static int ParseSerializedReferenceId(JToken referenceId) => (int)referenceId["id"];

        private static void AddTypeProperty(JContainer o, string type)
        {
            // Placed first because Json.NET by default reads $type only as the leading property of
            // an object.
            o.AddFirst(new JProperty("$type", type));
        }
    }
}
