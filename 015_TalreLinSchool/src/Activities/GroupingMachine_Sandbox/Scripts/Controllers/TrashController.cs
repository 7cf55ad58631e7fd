/*
 * Connects the grouping activity to the shared Trash component. A platform group released over the
 * trash collider is handed to trash.Destroy, unless it is the only group in the scene. The trash's
 * destroy-one event clears platform membership and removes matching valuables, place-value cubes
 * or their groups. The destroy-all event detaches every entity before the managers destroy them. A
 * separate handler trashes a whole dragged place-value group when its first member ends over the
 * trash. Listeners are added in Awake and removed in OnDestroy.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Tools.EntitySystem;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class TrashController : MonoBehaviour, IGroupingPlatformHandler, IGroupingPlatformAdditionHandler, IGroupingPlatformRemovalHandler,
        PlaceValueEntityGrouper.IEndGroupDragHandler, PlaceValueEntityGrouper.IGroupHandler,
        IGroupableEntityAdditionHandler
    {
        [SerializeField]
        PlaceValueEntityManager placeValueEntityManager;

        [SerializeField]
        ValuableEntityManager valuableEntityManager;

        [SerializeField]
        GroupingPlatformManager groupingPlatformManager;

        [SerializeField]
        GroupableEntityManager groupableEntityManager;

        [SerializeField]
        Trash trash;

        [SerializeField]
        BoxCollider trashCollider;

        /// <summary>
        /// These listeners are paired with the removals in OnDestroy.
        /// </summary>
        void Awake()
        {
            trash.m_EvtDestroyGo.AddListener(OnEntityTrashed);
            trash.m_EvtDestroyAll.AddListener(OnTrashDestroyAll);
        }

        public void OnEntityAdded(GroupableEntity entity)
        {
            trash.DeregisterGO(entity.gameObject);
        }

        public void OnPlatformAddedToScene(GroupingPlatform platform)
        {
            foreach (Dragable dragable in platform.Dragables)
            {
                Touchable touchable = dragable;
                // Each drag update blocks the platform's contents; the release checks for trashing.
                touchable.m_DraggedTch += OnPlatformDragBlockElements;
                touchable.m_DraggedEndTch += OnPlatformDragCheckTrash;
            }
        }

        public void OnPlatformRemovedFromScene(GroupingPlatform platform)
        {
            foreach (var dragable in platform.Dragables)
            {
                Touchable touchable = dragable;
                touchable.m_DraggedTch -= OnPlatformDragBlockElements;
                touchable.m_DraggedEndTch -= OnPlatformDragCheckTrash;
            }
        }

        void OnPlatformDragBlockElements(Touchable touchable)
        {
            // This runs on every drag update and passes the dragged platform's model, not a single
            // entity.
            trash.BlockElements(touchable.GetRoot().GetComponent<GroupingPlatform>().Model);
        }

        void OnPlatformDragCheckTrash(Touchable touchable)
        {
            // Root platforms are counted, so this counts groups rather than platforms. Two
            // separate groups give 2 and allow trashing. One group of three attached platforms
            // gives 1, so it can never be trashed.
            int platformCount = groupingPlatformManager.GetRootPlatforms().Count();

            // The platform may not be destroyed when there is only 1
            if (platformCount > 1)
            {
                GroupingPlatform platform = touchable.GetRoot().GetComponent<GroupingPlatform>();

                // The rect is built from the box's 3D bounds reduced to x and y, so the trash
                // depth plays no part.
                Rect trashColliderRect = new Rect(trashCollider.bounds.min, trashCollider.bounds.size);

                // Destroy the whole platform thing
                if (platform.AttachedPlatformsOverlapRect(trashColliderRect))
                {
                    trash.Destroy(platform.gameObject);
                }
            }
        }

        /// <summary>
        /// One GameObject may carry several of these components, and each branch below runs on its
        /// own. Platform cleanup comes first, then detaching from a platform, then valuable
        /// removal, then cube or group destruction with the explosion.
        /// </summary>
        void OnEntityTrashed(GameObject trashedGameObject)
        {
            ValuableBase valuable = trashedGameObject.GetComponent<ValuableBase>();
            PlaceValueCube placeValueCube = trashedGameObject.GetComponent<PlaceValueCube>();
            GroupingPlatform platform = trashedGameObject.GetComponent<GroupingPlatform>();
            GroupableEntity groupableEntity = trashedGameObject.GetComponent<GroupableEntity>();

            if (platform != null)
            {
                // Starting from the group root means that trashing any platform in a chain clears
                // every platform attached to it.
                foreach (GroupingPlatform attachedPlatform in platform.GetAttachedPlatformsRoot().AttachedPlatforms)
                {
                    RemovePlatformAndContainedEntities(attachedPlatform);
                }
            }

            if (groupableEntity != null && groupableEntity.Platform != null)
            {
                groupableEntity.RemoveFromPlatform();
            }

            if (valuable != null)
            {
                valuableEntityManager.RemoveEntity(valuable);
            }

            if (placeValueCube != null)
            {
                DestroyPlaceValueEntityOrGroup(placeValueCube);
                trash.ShowExplosion();
            }
        }

        /// <summary>
        /// ToArray takes both lists before any destroy call, so the loops never enumerate a query
        /// over collections those calls may change. Each entity is reported to
        /// groupableEntityManager before its own manager destroys it, and the platform is reported
        /// removed last.
        /// </summary>
        void RemovePlatformAndContainedEntities(GroupingPlatform platform)
        {
            GroupableEntityValuable[] valuables = groupableEntityManager.GetValuableEntitiesOnPlatform(platform).ToArray();
            GroupableEntityPlaceValueCube[] placeValues = groupableEntityManager.GetPlaceValueEntitiesOnPlatform(platform).ToArray();

            foreach (GroupableEntityValuable child in valuables)
            {
                ValuableBase valuable = child.GetComponent<ValuableBase>();
                groupableEntityManager.OnEntityRemoved(valuable);
                valuableEntityManager.DestroyEntity(valuable);
            }

            foreach (GroupableEntityPlaceValueCube child in placeValues)
            {
                PlaceValueCube cube = child.GetComponent<PlaceValueCube>();
                platform.RemoveEntityHover(child);
                groupableEntityManager.OnEntityRemoved(cube);
                placeValueEntityManager.DestroyEntity(cube);
            }

            groupingPlatformManager.PlatformRemoved(platform);
        }

        void OnTrashDestroyAll()
        {
            DestroyAllEntities();
        }

        public void DestroyAllEntities()
        {
            // Every entity is detached from its platform before the managers destroy the objects.
            foreach (GroupableEntity groupableEntity in groupableEntityManager.Entities)
            {
                if (groupableEntity.Platform != null)
                {
                    groupableEntity.RemoveFromPlatform();
                }
            }
            placeValueEntityManager.DestroyAll();
            valuableEntityManager.DestroyAll();
        }

        public void DestroyAllPlatforms()
        {
            // The roots are copied first because RemovePlatformAndContainedEntities calls
            // PlatformRemoved inside the loop.
            foreach (GroupingPlatform rootPlatform in groupingPlatformManager.GetRootPlatforms().ToArray())
            {
                foreach (var platform in rootPlatform.AttachedPlatforms)
                {
                    RemovePlatformAndContainedEntities(platform);
                    Destroy(platform.gameObject);
                }
            }
        }

        public void OnEndGroupDragHandler(PlaceValueEntityGroup group, PointerEventData data)
        {
            // Only the first member's BoxCollider is tested, so it must exist. When it intersects
            // the trash, the whole group is destroyed and the explosion is shown once.
            if (group.count > 0)
            {
                Bounds firstEntityInGroupBounds = group.members[0].GetComponent<BoxCollider>().bounds;

                bool trashedExplosion = false;
                if (trashCollider.bounds.Intersects(firstEntityInGroupBounds))
                {
                    // Destroy the whole geometry
                    foreach (PlaceValueCube cube in group.members)
                    {
                        if (cube != null)
                        {
                            GroupableEntity entity = cube.GetComponent<GroupableEntity>();
                            if (entity != null && entity.Platform != null)
                            {
                                entity.RemoveFromPlatform();
                            }
                            placeValueEntityManager.DestroyEntity(cube);
                            if (!trashedExplosion)
                            {
                                trashedExplosion = true;
                                trash.ShowExplosion();
                            }
                        }
                    }
                }
            }
        }

        private void DestroyPlaceValueEntityOrGroup(PlaceValueCube trashedPlaceValueCube)
        {
            // A cube in a non-empty group takes every non-null member with it, itself included; a
            // lone cube is destroyed alone.
            if (trashedPlaceValueCube.group != null && trashedPlaceValueCube.group.count > 0)
            {
                foreach (PlaceValueCube cube in trashedPlaceValueCube.group.members)
                {
                    if (cube != null)
                    {
                        placeValueEntityManager.DestroyEntity(cube);
                    }
                }
            }
            else
            {
                placeValueEntityManager.DestroyEntity(trashedPlaceValueCube);
            }
        }

        private void OnDestroy()
        {
            trash.m_EvtDestroyGo.RemoveListener(OnEntityTrashed);
            trash.m_EvtDestroyAll.RemoveListener(OnTrashDestroyAll);
        }
    }
}
