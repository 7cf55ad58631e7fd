/*
 * Keeps the list of platforms in the scene and passes platform and entity add and remove
 * notifications to handler components on the same GameObject. Handlers are collected once in
 * Awake, so a component added later is not notified. PlatformAdded registers the platform,
 * subscribes to its model's entity events, notifies the addition handlers, then replays an
 * entity-added notification for each entity already on it. PlatformRemoved unsubscribes before
 * removing the platform and notifying.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupingPlatformManager : MonoBehaviour
    {
        [Inject] private IInstantiator factory;

        [SerializeField] private GroupingPlatform groupingPlatformPrefab;

        private List<GroupingPlatform> platforms = new List<GroupingPlatform>();
        /// <summary>
        /// Returns the live list, not a copy. Code that adds or removes platforms while enumerating
        /// it needs its own copy, as the auto-mode pass makes with ToList.
        /// </summary>
        public List<GroupingPlatform> Platforms { get => platforms; }

        private IGroupingPlatformRemovalHandler[] removalHandlers;
        private IGroupingPlatformAdditionHandler[] additionHandlers;
        private IGroupingPlatformEntityAdditionHandler[] entityAddedToPlatformHandlers;
        private IGroupingPlatformEntityRemovalHandler[] entityRemovedFromPlatformHandlers;

        void Awake()
        {
            removalHandlers = GetComponents<IGroupingPlatformRemovalHandler>();
            additionHandlers = GetComponents<IGroupingPlatformAdditionHandler>();
            entityAddedToPlatformHandlers = GetComponents<IGroupingPlatformEntityAdditionHandler>();
            entityRemovedFromPlatformHandlers = GetComponents<IGroupingPlatformEntityRemovalHandler>();
        }

        public GroupingPlatform SpawnPlatform()
        {
            // Created through the Zenject instantiator so the prefab gets its injections. It is
            // not added to Platforms here; PlatformAdded does that.
            return factory.InstantiatePrefab(groupingPlatformPrefab).GetComponent<GroupingPlatform>();
        }

        public void PlatformAdded(GroupingPlatform newPlatform)
        {
            platforms.Add(newPlatform);

            // These are removed again in PlatformRemoved so a removed platform stops reporting.
            newPlatform.Model.EntityAdded.AddListener(OnEntityAddedToPlatform);
            newPlatform.Model.EntityRemoved.AddListener(OnEntityRemovedFromPlatform);

            foreach (IGroupingPlatformAdditionHandler handler in additionHandlers)
            {
                handler.OnPlatformAddedToScene(newPlatform);
            }

            // Entities already on the platform are reported too, so handlers see them as if added
            // one by one.
            foreach (GroupableEntity entity in newPlatform.Model.Entities)
            {
                OnEntityAddedToPlatform(entity);
            }
        }

        public void PlatformRemoved(GroupingPlatform platform)
        {
            platform.Model.EntityAdded.RemoveListener(OnEntityAddedToPlatform);
            platform.Model.EntityRemoved.RemoveListener(OnEntityRemovedFromPlatform);

            platforms.Remove(platform);
            foreach (IGroupingPlatformRemovalHandler handler in removalHandlers)
            {
                handler.OnPlatformRemovedFromScene(platform);
            }
        }

        void OnEntityAddedToPlatform(GroupableEntity entity)
        {
            foreach (IGroupingPlatformEntityAdditionHandler handler in entityAddedToPlatformHandlers)
            {
                handler.OnEntityAddedToPlatform(entity);
            }
        }

        void OnEntityRemovedFromPlatform(GroupableEntity entity)
        {
            foreach (IGroupingPlatformEntityRemovalHandler handler in entityRemovedFromPlatformHandlers)
            {
                handler.OnEntityRemovedFromPlatform(entity);
            }
        }
        
        public IEnumerable<GroupingPlatform> GetRootPlatforms()
        {
            // Lazily filtered over the live list, so it reflects platforms added or removed before
            // enumeration.
            return platforms.Where(x => x.Model.IsAttachedPlatformsRoot);
        }
    }
}
