/*
 * Copies the inspector-listed distance creators into the base manager's list during Awake, so that
 * each one is registered once and sorted by snapPriority before any snap query.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class SnapDistanceDragCreatorManager : SnapDragCreatorManager<float>
    {
        [SerializeField] protected List<SnapDistanceDragCreator> snapDistanceDragCreators = new List<SnapDistanceDragCreator>();

        void Awake()
        {
            for(int i = 0; i < snapDistanceDragCreators.Count; ++i)
            {
                AddSnapContextDragCreator(snapDistanceDragCreators[i]);
            }
        }
    }
}
