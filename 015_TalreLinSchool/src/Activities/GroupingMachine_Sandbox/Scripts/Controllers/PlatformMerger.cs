/*
 * Attaches platform groups to each other while a platform is being dragged. Each drag update on
 * any dragable handle searches the other group roots. A merge happens when a candidate root's
 * attachment points overlap the dragged group's rightmost platform, or when the dragged group's
 * root overlaps the candidate's rightmost platform. After a merge, the touch is stopped and
 * pressed again.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class PlatformMerger : MonoBehaviour, IGroupingPlatformHandler, IGroupingPlatformAdditionHandler, IGroupingPlatformRemovalHandler
    {
        [SerializeField]
        GroupingPlatformManager groupingPlatformManager;

        public void OnPlatformAddedToScene(GroupingPlatform platform)
        {
            foreach (Dragable dragable in platform.Dragables)
            {
                dragable.m_DraggedTch += OnPlatformDrag;
            }
        }

        public void OnPlatformRemovedFromScene(GroupingPlatform platform)
        {
            foreach (var dragable in platform.Dragables)
            {
                dragable.m_DraggedTch -= OnPlatformDrag;
            }
        }

        /// <summary>
        /// The touchable may be a child handle, so the platform is looked up from its root object.
        /// </summary>
        void OnPlatformDrag(Touchable touchable)
        {
            GroupingPlatform draggedPlatform = touchable.GetRoot().GetComponent<GroupingPlatform>();
            if (TryJoiningDraggedPlatformToOtherPlatformGroups(draggedPlatform))
            {
                // CROSS COUPLING
                // It seems these might be necessary to get the touch term in sync.

                touchable.Stop();
                touchable.OnTouchDown();
            }
        }

        /// <summary>
        /// The first matching candidate wins, and at most one merge happens per drag update. Only
        /// group roots outside the dragged group are tested. In the first branch the candidate's
        /// group is appended after the dragged chain; in the second, the dragged chain is appended
        /// after the candidate's group.
        /// </summary>
        bool TryJoiningDraggedPlatformToOtherPlatformGroups(GroupingPlatform draggedPlatform)
        {
            GroupingPlatform draggedPlatformLastAttachedPlatform = draggedPlatform.GetRightmostAttachedPlatform();
            GroupingPlatform draggedPlatformFirstAttachedPlatform = draggedPlatform.GetAttachedPlatformsRoot();

            foreach (GroupingPlatform candidatePlatform in groupingPlatformManager.Platforms)
            {
                // Comparing GameObjects skips the dragged platform itself; its other group members
                // are excluded by BelongsToSameGroup below.
                if (candidatePlatform.gameObject == draggedPlatform.gameObject)
                {
                    continue;
                }

                // Merge only when dropping a platform to the far right of the attached platforms
                if (candidatePlatform.Model.IsAttachedPlatformsRoot && !draggedPlatform.BelongsToSameGroup(candidatePlatform))
                {
                    if (candidatePlatform.PlatformAttachmentPointsOverlap(draggedPlatformLastAttachedPlatform))
                    {
                        draggedPlatform.AppendGroupOfAttachedPlatforms(candidatePlatform);
                        return true;
                    }
                    else if (draggedPlatformFirstAttachedPlatform.PlatformAttachmentPointsOverlap(candidatePlatform.GetRightmostAttachedPlatform()))
                    {
                        candidatePlatform.AppendGroupOfAttachedPlatforms(draggedPlatformFirstAttachedPlatform);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
