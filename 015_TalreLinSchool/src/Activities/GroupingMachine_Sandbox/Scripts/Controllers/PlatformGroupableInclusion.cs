/*
 * Keeps each groupable entity's platform membership in step with where it is dragged. On every
 * drag update, an entity first leaves its platform if it no longer overlaps that platform's drop
 * area. It then joins whichever overlapping platform is closest to its bottom anchor. At drag end
 * only the joining step runs. Platform add and remove callbacks attach and detach a drag listener
 * on each of the platform's dragable handles.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class PlatformGroupableInclusion : MonoBehaviour, GroupableEntityEventSystem.IEndDragHandler,
        GroupableEntityEventSystem.IDragHandler, IGroupingPlatformHandler, IGroupingPlatformAdditionHandler, IGroupingPlatformRemovalHandler
    {
        [SerializeField]
        private GroupingPlatformManager groupingPlatformManager;

        [SerializeField]
        private GroupableEntityManager groupableEntityManager;

        private readonly bool AddEntitiesOnPlatformDrag = false;

        public void OnPlatformAddedToScene(GroupingPlatform platform)
        {
            foreach (Dragable dragable in platform.Dragables)
            {
                dragable.m_DraggedTch += OnPlatformDrag;
            }
        }

        /// <summary>
        /// This mirrors OnPlatformAddedToScene so that a removed platform's handles stop calling
        /// back.
        /// </summary>
        public void OnPlatformRemovedFromScene(GroupingPlatform platform)
        {
            foreach (var dragable in platform.Dragables)
            {
                dragable.m_DraggedTch -= OnPlatformDrag;
            }
        }

        void OnPlatformDrag(Touchable touchable)
        {
            if (AddEntitiesOnPlatformDrag)
            {
                foreach (GroupableEntity entity in groupableEntityManager.GetFreeEntities())
                {
                    TryAddingEntityToClosestOverlappingPlatform(entity);
                }
            }
        }

        /// <summary>
        /// Removal runs before addition. An entity dragged off platform A onto B leaves A, then
        /// joins B in the same update. An entity that still overlaps A can stay on A, or switch
        /// when another overlapping platform is closer.
        /// </summary>
        public void OnDragEntity(GroupableEntity entity)
        {
            RemoveEntityThatStopsOverlappingPlatform(entity);
            TryAddingEntityToClosestOverlappingPlatform(entity);
        }

        public void RemoveEntityThatStopsOverlappingPlatform(GroupableEntity entity)
        {
            if (entity.Platform != null && !entity.Overlaps(entity.Platform.DropAreaRect))
            {
                entity.RemoveFromPlatform();
            }
        }

        public void OnEndDragEntity(GroupableEntity entity)
        {
            TryAddingEntityToClosestOverlappingPlatform(entity);
        }

        /// <summary>
        /// The query is lazy, so each enumeration tests overlaps again against the manager's
        /// current platform list.
        /// </summary>
        IEnumerable<GroupingPlatform> GetPlatformsOverlappingEntity(GroupableEntity entity)
        {
            return groupingPlatformManager.Platforms.Where(x => entity.Overlaps(x.DropAreaRect));
        }

        public void TryAddingEntityToClosestOverlappingPlatform(GroupableEntity entity)
        {
            // Distances are measured from the entity's bottom anchor, not its pivot, and the
            // Vector2 conversion drops z.
            Vector2 entityPosition = entity.transform.position + entity.BottomAnchorOffset;

            IEnumerable<GroupingPlatform> candidatePlatforms = GetPlatformsOverlappingEntity(entity);

            if (candidatePlatforms.Any())
            {
                GroupingPlatform closestPlatform = FindClosestPlatformToPoint(candidatePlatforms, entityPosition);

                // The platform is left unchanged when the closest candidate is already the
                // entity's platform.
                if (closestPlatform != entity.Platform)
                {
                    entity.AddToPlatform(closestPlatform);
                }
            }
        }

        /// <summary>
        /// Squared distances rank the candidates in the same order as real distances without a
        /// square root. Example: squared distances 9 and 4 pick the second. The strict comparison
        /// keeps the earlier platform on a tie, and the method returns null only for an empty
        /// sequence, which the caller rules out with Any.
        /// </summary>
        GroupingPlatform FindClosestPlatformToPoint(IEnumerable<GroupingPlatform> candidatePlatforms, Vector2 entityPosition)
        {
            GroupingPlatform closestPlatform = null;
            float sqrDistance = float.PositiveInfinity;

            foreach (GroupingPlatform platform in candidatePlatforms)
            {
                // Both operands become Vector2, so z differences between platform and entity are
                // ignored.
                float dist = Vector2.SqrMagnitude(platform.transform.position - (Vector3)entityPosition);

                if (dist < sqrDistance)
                {
                    sqrDistance = dist;
                    closestPlatform = platform;
                }
            }

            return closestPlatform;
        }
    }
}
