/*
 * Saves or loads one whole object, optionally reporting the serialized content through a callback.
 */
using System;

namespace VALROVIA.Persistence
{
    public interface IObjectFileStorer
    {
        void SaveObject<T>(T coarseObject, Action<object> contentCallback = null);
        T LoadObject<T>();
    }
}
