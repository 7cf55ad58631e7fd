/*
 * Serializable reference that stores a Resources path and loads the object each time Resource is
 * read; Resources.Load returns null when nothing matches.
 */
using System;
using UnityEngine;

namespace VALROVIA
{
    [Serializable]
    public class WeakObjectReference<T> where T : UnityEngine.Object
    {
        [SerializeField]
        private string path;
    
        [SerializeField]
        private string resourcePath;

        public T Resource
        {
            get
            {
                return Resources.Load<T>(resourcePath);
            }
        }
    }
}
