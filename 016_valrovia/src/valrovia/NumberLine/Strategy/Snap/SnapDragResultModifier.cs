/*
 * Base for components that adjust a SnapDragResult after a creator builds it. Creators call
 * ModifyData only while ModifierEnabled is true, and the ref parameter lets a modifier replace the
 * whole result object.
 */
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public abstract class SnapDragResultModifier : MonoBehaviour, ISnapDragResultModifier
    {
        [SerializeField] protected bool modifierEnabled = true;
        public bool ModifierEnabled { get { return modifierEnabled; } set { modifierEnabled = value; } }

        public abstract void ModifyData(ref SnapDragResult _snapDragResult);
    }
}
