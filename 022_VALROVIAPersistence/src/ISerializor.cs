/*
 * Converts objects to a serialized form T and back to any requested type.
 */
namespace VALROVIA.Persistence
{
    public interface ISerializor<T>
    {
        T Serialize(object _obj);
        U Deserialize<U>(T _serialData);
    }
}
