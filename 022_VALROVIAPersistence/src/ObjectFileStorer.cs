/*
 * Writes one object to a fixed file path and reads it back. Normally an ISerializor<string> turns
 * the whole object into a string. With streaming enabled, a JsonSerializor writes to and reads
 * from the file stream directly instead. The constructor checks streaming once and throws unless
 * the serializer is a JsonSerializor. Saving creates the parent directory when needed and
 * overwrites the file.
 */
using System;
using System.IO;

namespace VALROVIA.Persistence
{
    public class ObjectFileStorer : IObjectFileStorer
    {
        private readonly ISerializor<string> serializer;
        private readonly string path;
        private readonly bool enableStreaming;
        /// <summary>
        /// Set only in streaming mode, where it gives access to the TextWriter and TextReader
        /// overloads that ISerializor lacks.
        /// </summary>
        private readonly JsonSerializor cachedJsonSerializer;
        private string fileExtension;

        public ObjectFileStorer(ISerializor<string> serializer, string path, bool enableStreaming = false)
        {
            this.serializer = serializer;
            this.path = path;
            this.enableStreaming = enableStreaming;
            if (this.enableStreaming)
            {
                if (this.serializer is JsonSerializor json)
                {
                    cachedJsonSerializer = json;
                }
                else
                {
                    throw new InvalidOperationException("enabledStreaming is only possible on JsonSerializor for now");
                }
            }
        }

        public void SaveObject<T>(T coarseObject, Action<object> contentCallback = null)
        {
            if (enableStreaming)
            {
                using (TextWriter writer = File.CreateText(GetPath(true)))
                {
                    // This branch never calls contentCallback, so no serialized text is reported.
                    cachedJsonSerializer.Serialize(coarseObject, writer);
                }
            }
            else
            {
                string coarseData = serializer.Serialize(coarseObject);

                // An empty result stops before the write, so the previous file stays as it was.
                if (string.IsNullOrEmpty(coarseData)) throw new IOException($"null or empty serialized string {coarseData}.");

                File.WriteAllText(GetPath(true), coarseData);
                contentCallback?.Invoke(coarseData);
            }

        }

        public T LoadObject<T>()
        {
            if (enableStreaming)
            {
                using (TextReader reader = new StreamReader(GetPath(false)))
                {
                    return cachedJsonSerializer.Deserialize<T>(reader);
                }
            }
            else
            {
                // A missing file makes File.ReadAllText throw FileNotFoundException.
                var rawData = File.ReadAllText(GetPath(false));
                // An empty file is rejected here instead of being passed to the serializer.
                if (string.IsNullOrEmpty(rawData)) throw new InvalidOperationException($"null or empty file {rawData} under {GetPath(false)}");
                return serializer.Deserialize<T>(rawData);
            }
        }

        public string GetPath(bool CreateIfNecessary = false)
        {
            var parent = Directory.GetParent(path);
            // Directory.CreateDirectory creates every missing level. Only SaveObject asks for
            // this; loading passes false.
            if (CreateIfNecessary && !parent.Exists) Directory.CreateDirectory(parent.FullName);
            return path;
        }

        public override string ToString()
        {
            return "ObjectFileStorer: " + path;
        }
    }
}
