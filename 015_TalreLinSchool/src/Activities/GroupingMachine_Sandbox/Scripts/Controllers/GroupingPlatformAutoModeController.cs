/*
 * In auto mode, this keeps the total value equal across each group of attached platforms. It sends
 * free entities one at a time toward platforms whose total is below the group's largest, moving
 * the chosen entity each frame until it lands. A pass runs after a platform or entity is added, a
 * drag ends or the auto-mode status changes, and again after each arrival, so dispatches chain
 * until nothing more fits. While the user drags an entity off an equalized group, matching
 * entities on the sibling platforms follow it. travelingEntity and travelingDestination hold the
 * single in-flight dispatch, and while it is set no new one starts.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Tools.Poubelle;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupingPlatformAutoModeController : MonoBehaviour, IGroupingPlatformAdditionHandler, IGroupableEntityAdditionHandler, GroupableEntityEventSystem.IBeginDragHandler, GroupableEntityEventSystem.IDragHandler, GroupableEntityEventSystem.IEndDragHandler
    {
        /// <summary>
        /// A follower entity and its offset from the entity under the mouse; only the x part of the
        /// offset is kept.
        /// </summary>
        public class DragInParallelData
        {
            public GroupableEntity entity;
            public Vector3 offset;
        }

        [SerializeField] private Trash trash;
        [SerializeField] private PlatformGroupableInclusion platformGroupableInclusion;
        [SerializeField] private GroupableEntityManager groupableEntityManager;
        [SerializeField] private GroupingPlatformManager groupingPlatformManager;
        [SerializeField] private GroupingPlatformAutoModeStateViewController groupingPlatformAutoModeStateViewController;
        /// <summary>
        /// Starting speed given to each new dispatch. While moving, it grows by travelAcceleration
        /// per second up to travelMaxSpeed.
        /// </summary>
        [SerializeField] private float travelSpeed = 15f;
        [SerializeField] private float travelAcceleration = 30f;
        [SerializeField] private float travelMaxSpeed = 50f;

        private float travelSpeedCurrent;
        /// <summary>
        /// While non-null, EqualizeValueAcrossPlatforms dispatches nothing new;
        /// DistributeNextFreeEntity clears it.
        /// </summary>
        private GroupableEntity travelingEntity;
        private GroupingPlatform travelingDestination;
        private List<DragInParallelData> entitiesDraggedInParallel = new List<DragInParallelData>();

        /// <summary>
        /// Raised at the start of every equalization pass, even when the pass then returns early
        /// because an entity is already traveling.
        /// </summary>
        public event Action OnEqualizeValueAcrossPlatforms;

        void Awake()
        {
            groupingPlatformAutoModeStateViewController.StatusChanged += OnAutoModeStatusChange;
            // Lets an entity trashed mid-travel free the dispatch slot.
            trash.m_EvtDestroyGo.AddListener(OnEntityTrashed);
        }

        void EqualizeIfAutoModeActive()
        {
            if (groupingPlatformAutoModeStateViewController.AutoModeEnabled)
            {
                EqualizeValueAcrossPlatforms();
            }
        }

        public void OnPlatformAddedToScene(GroupingPlatform platform)
        {
            EqualizeIfAutoModeActive();
        }

        public void OnEntityAdded(GroupableEntity entity)
        {
            EqualizeIfAutoModeActive();
        }

        public void OnBeginDragEntity(GroupableEntity draggedEntity)
        {
            if (groupingPlatformAutoModeStateViewController.AutoModeEnabled)
            {
                // Followers are only gathered when the dragged entity's group is already
                // equalized. The list is cleared first so no follower from an earlier drag
                // remains.
                if (draggedEntity.Platform != null && draggedEntity.Platform.Model.IsValueEqualizedAcrossPlatforms())
                {
                    entitiesDraggedInParallel.Clear();
                    foreach (GroupingPlatform platform in draggedEntity.Platform.Model.AttachedPlatformsRoot.AttachedPlatforms)
                    {
                        if (platform != draggedEntity.Platform)
                        {
                            // Followers are first matched by position. Dragging the entity at
                            // index 2 with value 5 picks the sibling's entity at index 2 if its
                            // value is also 5; otherwise a set of sibling entities summing to 5 is
                            // searched for.
                            int index = draggedEntity.Platform.Model.Entities.IndexOf(draggedEntity);
                            if (index < platform.Model.Entities.Count && platform.Model.Entities[index].Value == draggedEntity.Value)
                            {
                                StartDraggingInParallel(draggedEntity, platform.Model.Entities[index]);
                            }
                            else
                            {
                                using (DisposeBlock disposeBlock = DisposeBlock.Spawn())
                                {
                                    // The list belongs to the dispose block and is only used
                                    // inside this using scope.
                                    List<GroupableEntity> entities = disposeBlock.SpawnList<GroupableEntity>();

                                    // Try and look for combinations of entities of the same value to create the equivalent entity
                                    if (GetPlatformEntitiesWithTotalValue(platform, draggedEntity.Value, ref entities))
                                    {
                                        foreach (GroupableEntity entity in entities)
                                        {
                                            StartDraggingInParallel(draggedEntity, entity);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Try and look for combinations of entities that combine to the same value to create the equivalent entity
        /// </summary>
        bool GetPlatformEntitiesWithTotalValue(GroupingPlatform platform, int totalValue, ref List<GroupableEntity> entities)
        {
            // Greedy and largest-first, over entities no larger than the target. It returns false
            // at the first entity that would overshoot instead of trying smaller ones. With values
            // 3, 3, 2 and target 5 it takes 3 and stops at the second 3. With 3 and 2 it reaches 5
            // and returns true. On false, the list may keep partial picks; the caller ignores it
            // then.
            var orderedEntities = platform.Model.Entities.Where(x => x.Value <= totalValue).OrderByDescending(x => x.Value);
            int currentTotalValue = 0;
            foreach (var entity in orderedEntities)
            {
                if (currentTotalValue + entity.Value <= totalValue)
                {
                    currentTotalValue += entity.Value;
                    entities.Add(entity);
                    if (currentTotalValue == totalValue)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Reached when the entities run out below the target, including when none are
            // eligible.
            return false;
        }

        void StartDraggingInParallel(GroupableEntity entityDraggedByMouse, GroupableEntity followerEntity)
        {
            DragInParallelData dragInParallelData = new DragInParallelData();
            dragInParallelData.entity = followerEntity;
            // Only x is kept, so each follower sits at its horizontal distance from the dragged
            // entity but takes that entity's y and z.
            dragInParallelData.offset = dragInParallelData.entity.transform.position - entityDraggedByMouse.transform.position;
            dragInParallelData.offset.y = 0;
            dragInParallelData.offset.z = 0;
            // Marked as dragged until OnEndDragEntity resets it.
            dragInParallelData.entity.IsDragged = true;
            entitiesDraggedInParallel.Add(dragInParallelData);
        }

        public void OnDragEntity(GroupableEntity entity)
        {
            foreach (DragInParallelData dragInParallelData in entitiesDraggedInParallel)
            {
                dragInParallelData.entity.transform.position = entity.transform.position + dragInParallelData.offset;
                // Each follower's platform membership is re-checked as it moves: it leaves a
                // platform it no longer overlaps, then joins the closest one it overlaps.
                platformGroupableInclusion.RemoveEntityThatStopsOverlappingPlatform(dragInParallelData.entity);
                platformGroupableInclusion.TryAddingEntityToClosestOverlappingPlatform(dragInParallelData.entity);
            }
        }

        public void OnEndDragEntity(GroupableEntity entity)
        {
            foreach (DragInParallelData dragInParallelData in entitiesDraggedInParallel)
            {
                dragInParallelData.entity.IsDragged = false;
            }
            entitiesDraggedInParallel.Clear();

            // Followers are released before the pass, so they can be picked as free entities
            // again.
            EqualizeIfAutoModeActive();
        }

        void OnAutoModeStatusChange()
        {
            EqualizeIfAutoModeActive();
        }

        void Update()
        {
            UpdateEntitiesTravelingTowardsPlatform();
        }

        void UpdateEntitiesTravelingTowardsPlatform()
        {
            if (travelingEntity != null)
            {
                // Platform being set means the entity landed, possibly by other means. In that
                // case travel ends and the next dispatch starts.
                if (travelingEntity.Platform == null) // If traveling entity did not reach its target platform yet
                {
                    // The target is one unit above the platform, and the z difference is dropped.
                    Vector3 travelDirection = (travelingDestination.transform.position + Vector3.up * 1f/*Screen Space Over Camera shows entity on top of the destination platform*/) - travelingEntity.transform.position;
                    travelDirection.z = 0; // ignore travel in Z-axis
                    const float arriveToDestinationSquareRadius = 1.0f;
                    // A squared radius of 1 means arrival within a distance of one unit.
                    if (travelDirection.sqrMagnitude < arriveToDestinationSquareRadius)
                    {
                        travelingEntity.AddToPlatform(travelingDestination);
                        // This runs a pass directly, not through the auto-mode check.
                        DistributeNextFreeEntity();
                    }
                    else
                    {
                        MoveEntityTowardsTarget(travelDirection);
                    }
                }
                else
                {
                    DistributeNextFreeEntity();
                }
            }
        }

        void MoveEntityTowardsTarget(Vector3 travelDirection)
        {
            // The speed ramps up while moving. With defaults 15, 30 and 50, it reaches 45 after
            // one second and is capped at 50 from about 1.17 seconds on. It is reset to
            // travelSpeed at each dispatch.
            travelSpeedCurrent += travelAcceleration * Time.deltaTime;
            travelSpeedCurrent = Mathf.Min(travelSpeedCurrent, travelMaxSpeed);
            Vector3 position = travelingEntity.transform.position + travelDirection.normalized * Time.deltaTime * travelSpeedCurrent;
            // Keeps the entity's own depth.
            position.z = travelingEntity.transform.position.z; // ignore travel in  Z-axis
            travelingEntity.transform.position = position;
        }

        void DistributeNextFreeEntity()
        {
            travelingEntity = null;
            travelingDestination = null;

            EqualizeValueAcrossPlatforms();
        }

        void EqualizeValueAcrossPlatforms()
        {
            OnEqualizeValueAcrossPlatforms?.Invoke();

            // Only one entity travels at a time; the next pass runs when it lands or is trashed.
            if (travelingEntity != null)
            {
                return;
            }

            IEnumerable<GroupableEntity> freeEntities = groupableEntityManager.GetFreeEntities();
            if (freeEntities.Any())
            {
                var rootPlatformsNotValueEqualized = groupingPlatformManager.Platforms.Where(x => x.Model.IsAttachedPlatformsRoot && !x.Model.RootIsValueEqualizedAcrossPlatforms()).ToList(); // `ToList()` is important to create a copy of the list, otherwise we are enumerating over a collection that is changing its content
                foreach (GroupingPlatform rootPlatformNotValueEqualized in rootPlatformsNotValueEqualized)
                {
                    // A platform's shortfall is measured against the largest value in its group.
                    int largestValue = rootPlatformNotValueEqualized.Model.RootGetLargestValueInAttachedPlatforms();
                    foreach (GroupingPlatform platform in rootPlatformNotValueEqualized.AttachedPlatforms)
                    {
                        // With a largest value of 7 and a platform at 4, valueToAdd is 3. The
                        // nearest free entity of the biggest value not above 3 is then sent.
                        int valueToAdd = largestValue - platform.Model.Value;
                        if (valueToAdd > 0)
                        {
                            // If no entity fits, travelingEntity stays null and the loops move on
                            // to the next platform.
                            travelingEntity = FindLargestClosestEntityToPoint(valueToAdd, freeEntities, platform.transform.position);
                            if (travelingEntity != null)
                            {
                                travelingDestination = platform;
                                travelSpeedCurrent = travelSpeed;
                                travelingEntity.TravelToPlatform(platform);
                                // Stops after the first dispatch; only one entity travels at a
                                // time, so later groups wait for the next pass.
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the biggest value not above maxValue, then the nearest entity among those with
        /// exactly that value. Returns null when every candidate is too large.
        /// </summary>
        GroupableEntity FindLargestClosestEntityToPoint(int maxValue, IEnumerable<GroupableEntity> candidateEntities, Vector2 point)
        {
            var orderedEntities = candidateEntities.Where(x => x.Value <= maxValue).OrderByDescending(x => x.Value);
            var maxValueFound = orderedEntities.FirstOrDefault();
            if (maxValueFound == null)
            {
                return null;
            }

            return FindClosestEntityToPoint(orderedEntities.Where(x => x.Value == maxValueFound.Value), point);
        }

        GroupableEntity FindClosestEntityToPoint(IEnumerable<GroupableEntity> candidateEntities, Vector2 point)
        {
            GroupableEntity closestEntity = null;
            float closestSqrDistance = Mathf.Infinity;
            foreach (var entity in candidateEntities)
            {
                // Distance is compared in x and y only, and squared to avoid a root. The strict
                // less-than keeps the first of equally near entities.
                var sqrDistance = Vector2.SqrMagnitude((Vector2)entity.transform.position - point);
                if (sqrDistance < closestSqrDistance)
                {
                    closestSqrDistance = sqrDistance;
                    closestEntity = entity;
                }
            }
            return closestEntity;
        }

        void OnEntityTrashed(GameObject trashedGameObject)
        {
            // Only a trash of the entity in flight matters. Its GroupableEntity component is
            // destroyed and the next dispatch starts.
            if (travelingEntity != null && travelingEntity.gameObject == trashedGameObject)
            {
                Destroy(travelingEntity.GetComponent<GroupableEntity>());
                DistributeNextFreeEntity();
            }
        }

        void OnDestroy()
        {
            // Mirrors the subscriptions made in Awake.
            groupingPlatformAutoModeStateViewController.StatusChanged -= OnAutoModeStatusChange;
            trash.m_EvtDestroyGo.RemoveListener(OnEntityTrashed);
        }
    }
}
