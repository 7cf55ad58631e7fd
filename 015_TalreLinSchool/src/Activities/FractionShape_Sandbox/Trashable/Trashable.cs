/*
 * Trash raises onTrashed with the root and then destroys that root, so listeners get the object
 * before Destroy is called.
 */
using System;
using UnityEngine;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.Trashable
{
    public class Trashable : MonoBehaviour, ITrashable
    {
        public event Action<GameObject> onTrashed = delegate { };
        [SerializeField] GameObject root;

        public void Trash()
        {
            onTrashed(root);
            Destroy(root);
        }
    }
}
