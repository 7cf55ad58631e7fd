/*
 * Lets an object be trashed and announce this through an event carrying a GameObject.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.FractionShape_Sandbox.Trashable
{
    public interface ITrashable
    {
        event Action<GameObject> onTrashed;
        void Trash();
    }
}
