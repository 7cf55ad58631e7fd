/*
 * Converts objects to and from BSON bytes with Newtonsoft.Json. Each public method hands its work
 * to a private static helper, and each call uses its own MemoryStream.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace VALROVIA.Persistence
{
    public class BsonSerializor : ISerializor<byte[]>
    {
        public byte[] Serialize(object _obj)
        {
            return ObjectToByteArray(_obj);
        }

        private static byte[] ObjectToByteArray(object obj)
        {
            var ms = new MemoryStream();
            // Disposing the writer flushes the buffered BSON into the stream before ToArray reads
            // it. ToArray still returns the bytes after the stream has been closed.
            using (BsonWriter writer = new BsonWriter(ms))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(writer, obj);
            }
            return ms.ToArray();
        }

        public U Deserialize<U>(byte[] _serialData)
        {
            return ByteArrayToObj<U>(_serialData);
        }

        private static U ByteArrayToObj<U>(byte[] _serialData)
        {
            var ms = new MemoryStream(_serialData);
            BsonReader reader = new BsonReader(ms);
            JsonSerializer serializer = new JsonSerializer();
            return serializer.Deserialize<U>(reader);
        }
    }
}
