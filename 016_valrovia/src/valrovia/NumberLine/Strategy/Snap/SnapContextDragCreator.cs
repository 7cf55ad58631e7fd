/*
 * Base for components that turn a drag context of type T into a SnapDragResult. Subclasses decide
 * whether a context may snap, build the result through the shared snapRuler and modifier list, and
 * run the result through the validator list. Callers must call Initialize before snapping so that
 * the ruler knows the origin point. The manager sorts creators by snapPriority, and
 * Select/UnSelect mirror a selection flag onto the attached selectables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public abstract class SnapContextDragCreator<T> : MonoBehaviour, ISnapContextDragCreator<T>
    {
        /// <summary>
        /// Read by CompareTo, so it decides where this creator sits in a manager's sorted list; a
        /// lower value sorts earlier.
        /// </summary>
        [SerializeField] protected int snapPriority = 0;
        [SerializeField] protected SnapRuler snapRuler = null;
        [SerializeField] protected Color splineColor;
        [SerializeField] protected List<SnapPointValidator> snapPointValidators = null;
        [SerializeField] protected List<SnapDragResultModifier> snapDragResultModifiers = null;

        [SerializeField] protected NumberLinePoint originPoint = null;
        public int SnapPriority { get { return snapPriority; } }

        [SerializeField] protected List<Selectable> selectables;
        [SerializeField] private bool selected;
        public bool Selected { get { return selected; } }
        
        /// <summary>
        /// Answers whether this creator takes the given context; the manager uses it to pick a
        /// creator.
        /// </summary>
        public abstract bool AllowSnap(T _context);
        public abstract SnapDragResult GetSnapDragResult(INumberLine _numberline, Vector3 _screenPosition);
        public abstract bool TrySnap(T _context, INumberLine _numberline, Vector3 _screenPosition, ref SnapDragResult _snapDragResult);
        public abstract IEnumerator<SnapDragResult> ValidatePoint(SnapDragResult _snapDragResult);

        /// <summary>
        /// Orders creators by snapPriority alone, so List.Sort puts ascending priorities first; for
        /// example, 0 comes before 2.
        /// </summary>
        public int CompareTo(object obj)
        {
            var ctx = obj as SnapContextDragCreator<T>;
            return this.snapPriority.CompareTo(ctx.snapPriority);
        }

        /// <summary>
        /// Stores the origin and hands it to snapRuler, whose OriginPoint is later copied into
        /// every result; snapRuler must be assigned in the inspector.
        /// </summary>
        public virtual void Initialize(INumberLine _numberline, NumberLinePoint _originPoint)
        {
            this.originPoint = _originPoint;
            snapRuler.SetOriginPoint(_numberline, _originPoint);
        }

        /// <summary>
        /// Forwards the cancel to every validator, so any validator waiting for user input can
        /// reset its state.
        /// </summary>
        public virtual void Cancel()
        {
            for(int i = 0; i < snapPointValidators.Count; ++i)
            {
                snapPointValidators[i].Cancel();
            }
        }

        /// <summary>
        /// Sets the flag first, then tells each selectable; UnSelect mirrors this.
        /// </summary>
        public void Select()
        {
            this.selected = true;
            for(int i = 0; i < selectables.Count; ++i)
            {
                selectables[i].Select();
            }
        }
        public void UnSelect()
        {
            this.selected = false;
            for(int i = 0; i < selectables.Count; ++i)
            {
                selectables[i].UnSelect();
            }
        }
   }
}
