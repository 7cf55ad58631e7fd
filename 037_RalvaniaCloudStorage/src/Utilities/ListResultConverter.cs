/*
 * A read-only Json.NET converter for MetadataListResult. It finds the "inventory" property in any
 * letter case and turns each child property into a MetadataResult keyed by the lowercased path.
 * CanWrite is false, so serialization of this type is left to Json.NET's default handling, and
 * WriteJson is never reached by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.Utilities
{
    public class ListResultConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) =>
            objectType == typeof(MetadataListResult);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // A missing inventory gives null and so an empty result. A non-object inventory fails
            // the cast with InvalidCastException.
            JObject token = (JObject)(JObject.Load(reader).Children<JProperty>()
                .FirstOrDefault(x => x.Name.ToLower() == "inventory")
                ?.Value);

            var list = new MetadataListResult
            {
                Inventory = new Dictionary<string, MetadataResult>()
            };

            foreach (var result in token ?? new JObject())
            {
                var metadataResult = new MetadataResult()
                {
                    Metadata = result.Value.ToObject<Dictionary<string, string>>(),
                };

                // Paths that differ only in case collide after lowercasing, and Add throws.
                // Metadata keys here keep their original case, unlike in the other converters.
                list.Inventory.Add(result.Key.ToLower(), metadataResult);
            }

            return list;
        }
    }
}
