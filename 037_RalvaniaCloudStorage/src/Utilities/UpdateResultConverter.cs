/*
 * A read-only Json.NET converter for UpdateResult. It finds "pathToResource" and "metadata" in any
 * letter case, takes the path as text, and copies the metadata with lowercased keys and each value
 * converted to its string form. CanWrite is false, so Json.NET serializes UpdateResult the default
 * way, and WriteJson is never reached by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.Utilities
{
    public class UpdateResultConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) =>
            objectType == typeof(UpdateResult);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var parsedData = JObject.Load(reader);

            // The path property is required: if it is absent, FirstOrDefault returns null and
            // .Value throws NullReferenceException.
            var pathToResource = parsedData.Children<JProperty>().FirstOrDefault(x => x.Name.ToLower() == "pathtoresource").Value;
            // A non-object metadata value fails this cast, while a missing one becomes null and
            // leaves Metadata empty.
            var metadata = (JObject)(parsedData.Children<JProperty>()
                .FirstOrDefault(x => x.Name.ToLower() == "metadata")?.Value);

            var updateResult = new UpdateResult()
            {
                PathToResource = pathToResource.ToString(),
                Metadata = new Dictionary<string, string>()
            };
            
            foreach (var keyValuePair in metadata ?? new JObject())
            {
                // Nested objects or arrays are stored as their JSON text. Keys that differ only in
                // case collide, and Add throws.
                updateResult.Metadata.Add(keyValuePair.Key.ToLower(), keyValuePair.Value.ToString());
            }

            return updateResult;
        }
    }
}
