/*
 * Turns valuables and place-value cubes that enter or leave the scene into GroupableEntity
 * components. It keeps one combined list plus one list per kind, and answers which entities are
 * free of a platform or sit on a given one. Each add attaches or reuses the component, initializes
 * it, records it, and then notifies the addition handlers found on the same GameObject. Each
 * removal updates the lists before notifying the removal handlers. Cubes also get a layer, a
 * stored original z and a depth correction that runs at the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Tools.EntitySystem;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupableEntityManager : MonoBehaviour, IEntityHandler<PlaceValueCube>, IEntityRemovalHandler<PlaceValueCube>, IEntityAdditionHandler<PlaceValueCube>, IEntityHandler<ValuableBase>, IEntityRemovalHandler<ValuableBase>, IEntityAdditionHandler<ValuableBase>
    {
        [SerializeField] private PlaceValueEntitySpawner placeValueEntitySpawner;
        private List<GroupableEntity> entities = new List<GroupableEntity>();
        private List<GroupableEntityValuable> valuableEntities = new List<GroupableEntityValuable>();
        private List<GroupableEntityPlaceValueCube> placeValueCubeEntities = new List<GroupableEntityPlaceValueCube>();
        /// <summary>
        /// Filled in Awake from components on this same GameObject; an add or remove that arrives
        /// before Awake would find these arrays null and throw in the foreach.
        /// </summary>
        private IGroupableEntityRemovalHandler[] removalHandlers;
        private IGroupableEntityAdditionHandler[] additionHandlers;

        public List<GroupableEntity> Entities => entities;

        public List<GroupableEntityPlaceValueCube> PlaceValueCubeEntities => placeValueCubeEntities;

        void Awake()
        {
            removalHandlers = GetComponents<IGroupableEntityRemovalHandler>();
            additionHandlers = GetComponents<IGroupableEntityAdditionHandler>();
        }

        /// <summary>
        /// A lazy query, re-evaluated over the live list each time it is enumerated. The platform
        /// queries below instead copy into an array, so callers can change platform membership
        /// while iterating.
        /// </summary>
        public IEnumerable<GroupableEntity> GetFreeEntities() => entities.Where(x => x.Platform == null);

        /// <summary>
        /// A free entity is one with no platform; when none are free the sum is 0.
        /// </summary>
        public int GetFreeEntitiesTotalValue() => entities.Where(x => x.Platform == null).Sum(x => x.Value);

        public IEnumerable<GroupableEntityValuable> GetValuableEntitiesOnPlatform(GroupingPlatform p) => valuableEntities.Where(x => x.Platform == p).ToArray();

        public IEnumerable<GroupableEntityPlaceValueCube> GetPlaceValueEntitiesOnPlatform(GroupingPlatform p) => placeValueCubeEntities.Where(x => x.Platform == p).ToArray();

        public bool IsDraggingEntities()
        {
            foreach (GroupableEntity e in entities)
            {
                if (e.IsDragged)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnEntityAdded(ValuableBase entity)
        {
            var groupableEntity = entity.gameObject.GetComponent<GroupableEntityValuable>();
            if (groupableEntity == null)
            {
                groupableEntity = entity.gameObject.AddComponent<GroupableEntityValuable>();
            }
            // Init and OnAddedToScene both run before the entity is listed, so the handlers
            // notified below receive an initialized, registered entity.
            groupableEntity.Init();

            groupableEntity.OnAddedToScene();

            entities.Add(groupableEntity);
            valuableEntities.Add(groupableEntity);

            foreach (var entityAdditionHandler in additionHandlers) entityAdditionHandler.OnEntityAdded(groupableEntity);
        }


        public void OnEntityRemoved(ValuableBase entity)
        {
            var groupableEntity = entity.gameObject.GetComponent<GroupableEntity>();

            entities.Remove(groupableEntity);
            // The cast assumes the component found is a GroupableEntityValuable. Unlike the cube
            // path, the component stays on the GameObject after removal.
            valuableEntities.Remove((GroupableEntityValuable)groupableEntity);

            groupableEntity.OnRemovedFromScene();

            foreach (var entityRemovalHandler in removalHandlers) entityRemovalHandler.OnEntityRemoved(groupableEntity);
        }

        public void OnEntityAdded(PlaceValueCube entity)
        {
            entity.gameObject.layer = LayerMask.NameToLayer("PlaceValue");

            var groupableEntity = entity.gameObject.GetComponent<GroupableEntityPlaceValueCube>();
            if (groupableEntity == null)
            {
                groupableEntity = entity.gameObject.AddComponent<GroupableEntityPlaceValueCube>();
            }

            groupableEntity.Init();

            // Assigned between Init and OnAddedToScene, so the spawner's original z is already set
            // when OnAddedToScene runs.
            groupableEntity.ZOriginal = placeValueEntitySpawner.ZOriginal;

            groupableEntity.OnAddedToScene();

            entities.Add(groupableEntity);
            placeValueCubeEntities.Add(groupableEntity);

            foreach (var entityAdditionHandler in additionHandlers) entityAdditionHandler.OnEntityAdded(groupableEntity);

            // The depth correction is deferred until the end of this frame rather than applied
            // during the add.
            StartCoroutine(ConfigureZ(entity, groupableEntity));
        }

        public void OnEntityRemoved(PlaceValueCube entity)
        {
            var groupableEntity = entity.gameObject.GetComponent<GroupableEntity>();

            entities.Remove(groupableEntity);
            placeValueCubeEntities.Remove((GroupableEntityPlaceValueCube)groupableEntity);

            groupableEntity.OnRemovedFromScene();

            foreach (var entityRemovalHandler in removalHandlers) entityRemovalHandler.OnEntityRemoved(groupableEntity);

            // Destroyed only after the removal handlers have run, so they still receive a live
            // component.
            Destroy(groupableEntity);
        }

        static IEnumerator ConfigureZ(PlaceValueCube entity, GroupableEntityPlaceValueCube groupable)
        {
            // Because of the wait, a cube put on a platform earlier in the same frame is skipped
            // by the Platform check below.
            yield return new WaitForEndOfFrame();

            if (entity.size.z > 1f)
            {
                if (groupable.Platform == null)
                {
                    // Moves a cube deeper than one unit along z by half its extra depth; size.z 3
                    // moves it (3 - 1) / 2 = 1 unit. The animation target is updated too, so the
                    // animation does not pull the cube back.
                    entity.transform.position += new Vector3(0f, 0f, (entity.size.z - 1f) / 2f);
                    entity.animation.target.z = entity.transform.position.z;
                }
            }
        }

        void OnDestroy()
        {
            // Entities still listed at destruction get OnRemovedFromScene, but the removal
            // handlers are not notified.
            foreach (var groupableEntityValuable in valuableEntities)
            {
                groupableEntityValuable.OnRemovedFromScene();
            }
            foreach (var groupableEntityPlaceValueCube in placeValueCubeEntities)
            {
                groupableEntityPlaceValueCube.OnRemovedFromScene();
            }
        }
    }
}
