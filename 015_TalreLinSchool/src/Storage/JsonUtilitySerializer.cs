/*
 * Exposes the persistence library's JsonUtilitySerializor here, adding no members.
 */
using VALROVIA.Persistence;

namespace TalreLin.School.Storage
{
    public class JsonUtilitySerializer : JsonUtilitySerializor
    {
    }
}
