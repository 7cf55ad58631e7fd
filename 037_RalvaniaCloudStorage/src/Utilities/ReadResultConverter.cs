/*
 * A read-only Json.NET converter for ReadResult. It finds "file" and "metadata" in any letter
 * case, converts the file token to a byte array through Json.NET, and copies the metadata with
 * lowercased keys and each value converted to its string form. CanWrite is false, so Json.NET
 * serializes ReadResult the default way, and WriteJson is never reached by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvania.CloudStorage.Models;
using UnityEngine;

namespace Ralvania.CloudStorage.Utilities
{
    public class ReadResultConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) =>
            objectType == typeof(ReadResult);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var parsedData = JObject.Load(reader);
            // Logs the whole parsed payload, file contents included, to the Unity console on every
            // read.
            Debug.Log(parsedData);
            // A missing "file" property makes FirstOrDefault return null, so reading .Value throws
            // NullReferenceException. A missing "metadata" is handled below as empty.
            var file = parsedData.Children<JProperty>().FirstOrDefault(x => x.Name.ToLower() == "file").Value;
            var metadata = (JObject)(parsedData.Children<JProperty>()
                .FirstOrDefault(x => x.Name.ToLower() == "metadata")?.Value);

            var readResult = new ReadResult()
            {
                File = file.ToObject<byte[]>(),
                Metadata = new Dictionary<string, string>()
            };
            
            foreach (var keyValuePair in metadata ?? new JObject())
            {
                // Keys that differ only in case collide after lowercasing, and Add throws
                // ArgumentException.
                readResult.Metadata.Add(keyValuePair.Key.ToLower(), keyValuePair.Value.ToString());
            }

            return readResult;
        }
    }
}
