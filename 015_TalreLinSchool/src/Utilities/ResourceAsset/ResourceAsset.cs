/*
 * Wraps one serialized Unity asset of type T in a ScriptableObject and lets callers release it
 * from memory through Resources.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.ResourceAsset
{
    public class ResourceAsset<T> : ScriptableObject where T : UnityEngine.Object
    {
        [SerializeField]
        private T asset;

        public T Asset => asset;

        public void Unload()
        {
            Resources.UnloadAsset(asset);
            asset = null;
        }
    }
}
