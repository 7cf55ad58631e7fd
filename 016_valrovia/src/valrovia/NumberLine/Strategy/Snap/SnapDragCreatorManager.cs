/*
 * Holds the snap creators for one context type in a list sorted by snapPriority and forwards calls
 * to them. A query walks the list in that order and stops at the first creator that accepts the
 * context, so priority decides which creator wins. Initialize, Cancel and UnSelectAllCreators fan
 * out to every registered creator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    [Serializable]
    public class SnapDragCreatorManager<T> : MonoBehaviour
    {
        /// <summary>
        /// Kept ascending by snapPriority through the Sort in AddSnapContextDragCreator; removing
        /// an entry keeps the order of the rest.
        /// </summary>
        protected List<SnapContextDragCreator<T>> snapContextDragCreators = new List<SnapContextDragCreator<T>>();

        /// <summary>
        /// Returns the first accepting creator in priority order, or null if none accepts. For
        /// example, with priority 0 at threshold 10 and priority 1 at threshold 50, a distance of
        /// 30 picks the second.
        /// </summary>
        public SnapContextDragCreator<T> GetSnapContextDragCreator(T _context)
        {
            SnapContextDragCreator<T> snapContextDragCreator = null;
            for(int i = 0; i < snapContextDragCreators.Count; ++i)
            {
                if(snapContextDragCreators[i].AllowSnap(_context))
                {
                    snapContextDragCreator = snapContextDragCreators[i];
                    break;
                }
            }
            return snapContextDragCreator;
        }

        /// <summary>
        /// A creator already in the list is not added again. List.Sort is not stable, so creators
        /// with equal priority may end up in any order.
        /// </summary>
        public void AddSnapContextDragCreator(SnapContextDragCreator<T> _snapContextDragCreator)
        {
            if(!snapContextDragCreators.Contains(_snapContextDragCreator))
                snapContextDragCreators.Add(_snapContextDragCreator);
            snapContextDragCreators.Sort();
        }

        public void RemoveAllCreators()
        {
            snapContextDragCreators.Clear();
        }
        public void RemoveSnapContextDragCreator(SnapContextDragCreator<T> _snapContextDragCreator)
        {
            if(snapContextDragCreators.Contains(_snapContextDragCreator))
                snapContextDragCreators.Remove(_snapContextDragCreator);
        }

        /// <summary>
        /// Gives every creator the same origin; call this before TrySnap so that results carry the
        /// origin.
        /// </summary>
        public void Initialize(INumberLine _numberline, NumberLinePoint _originPoint)
        {
            for(int i = 0; i < snapContextDragCreators.Count; ++i)
            {
                snapContextDragCreators[i].Initialize(_numberline, _originPoint);
            }
        }

        /// <summary>
        /// Only the first creator whose TrySnap returns true writes into the result, and later
        /// creators are not tried. When none snaps, false is returned.
        /// </summary>
        public bool TrySnap(T _context, INumberLine _numberline, Vector3 _screenPosition, ref SnapDragResult _snapDragResult)
        {
            bool snaped = false;
            for(int i = 0; i < snapContextDragCreators.Count; ++i)
            {
                if(snapContextDragCreators[i].TrySnap(_context, _numberline, _screenPosition, ref _snapDragResult))
                {
                    snaped = true;
                    break;
                }
            }
            return snaped;
        }

        /// <summary>
        /// Unselects each creator before cancelling its validators.
        /// </summary>
        public virtual void Cancel()
        {
            for(int i = 0; i < snapContextDragCreators.Count; ++i)
            {
                snapContextDragCreators[i].UnSelect();
                snapContextDragCreators[i].Cancel();
            }
        }

        public void UnSelectAllCreators()
        {
            for(int i = 0; i < snapContextDragCreators.Count; ++i)
            {
                snapContextDragCreators[i].UnSelect();
            }
        }
    }
}
