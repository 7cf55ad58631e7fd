/*
 * Front end over a PlaceValueEntityPoolManager: cubes are created and destroyed through the pool,
 * and every addition or removal handler found under this object in Awake is told about each one.
 * Queries return only cubes whose active flag is set. The nested Settings keeps a serialized list
 * of per-place cube configurations and rebuilds a place-keyed lookup from it after Unity
 * deserializes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.EntitySystem;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Entity
{
    public class PlaceValueEntityManager : MonoBehaviour
    {
        [Inject]
        private PlaceValueEntityPoolManager.Settings poolSettings;

        [SerializeField]
        private PlaceValueEntityPoolManager poolManager;

        /// <summary>
        /// Filled in Awake; GetComponentsInChildren includes components on this GameObject itself.
        /// Until Awake runs these arrays are null.
        /// </summary>
        private IEntityRemovalHandler<PlaceValueCube>[] removalHandlers;
        private IEntityAdditionHandler<PlaceValueCube>[] additionHandlers;

        [Serializable]
        public class Settings : ISerializationCallbackReceiver
        {
            [SerializeField]
            private List<Cube> settings;
            /// <summary>
            /// Rebuilt from the list on deserialization; when two entries share a place, the later
            /// one wins.
            /// </summary>
            private Dictionary<int, Cube> settingMap = new Dictionary<int, Cube>();

            public bool ContainsSetting(int place)
            {
                return settingMap.ContainsKey(place);
            }

            public Cube GetSetting(int place)
            {
                // Throws KeyNotFoundException for a place with no entry; check ContainsSetting
                // first.
                return settingMap[place];
            }

            public IEnumerable<Cube> GetSettings()
            {
                return settingMap.Select(entry => entry.Value);
            }

            public void OnBeforeSerialize()
            {
            }

            /// <summary>
            /// Keeps the lookup in sync with the list Unity just deserialized, since the dictionary
            /// itself is not serialized.
            /// </summary>
            public void OnAfterDeserialize()
            {
                settingMap.Clear();
                settings.ForEach(setting =>
                {
                    settingMap[setting.place] = setting;
                });
            }

            [Serializable]
            public class Cube
            {
                public int place;
                public Color color = Color.red;
                public Vector3 scale = Vector3.one;
                public Vector3 spacing = new Vector3(0.25f, 0.25f, 0.25f);
                public float hitDistance = 1;
                public float hitDistanceMultiplier;

                public Sprite icon;
            }
        }

        private void Awake()
        {
            removalHandlers = GetComponentsInChildren<IEntityRemovalHandler<PlaceValueCube>>();
            additionHandlers = GetComponentsInChildren<IEntityAdditionHandler<PlaceValueCube>>();
        }

        /// <summary>
        /// A lazy iterator: the active filter runs each time the result is enumerated, not when
        /// this method is called.
        /// </summary>
        public IEnumerable<PlaceValueCube> GetEntities()
        {
            foreach (PlaceValueCube cube in poolManager.GetEntities())
            {
                if (cube.active)
                {
                    yield return cube;
                }
            }
        }

        public IEnumerable<PlaceValueCube> GetEntities(int place)
        {
            PlaceValueCube[] list = poolManager.GetEntities(place);
            for (int i = 0, count = list.Length; i < count; i++)
            {
                PlaceValueCube entity = list[i];
                if (entity.active)
                {
                    yield return entity;
                }
            }
        }

        /// <summary>
        /// Pulls only the first item from the lazy CreateEntities, so the pool is asked for one
        /// cube and handlers run for that cube alone. Returns null if the pool yields nothing.
        /// </summary>
        public PlaceValueCube CreateEntity(int place)
        {
            foreach (PlaceValueCube item in CreateEntities(place, 1))
            {
                return item;
            }

            return null;
        }

        /// <summary>
        /// Lazy: the pool is not asked for anything until the result is enumerated, and handlers
        /// run for each cube just before it is yielded. A caller that never enumerates creates
        /// nothing.
        /// </summary>
        public IEnumerable<PlaceValueCube> CreateEntities(int place, int count)
        {
            foreach (PlaceValueCube entity in poolManager.Instantiate(place, count))
            {
                foreach (var handler in additionHandlers)
                {
                    handler.OnEntityAdded(entity);
                }

                yield return entity;
            }
        }

        /// <summary>
        /// The cube goes back to the pool first, and the handlers are notified afterwards.
        /// </summary>
        public void DestroyEntity(PlaceValueCube entity)
        {
            poolManager.Destroy(entity);
            foreach (var handler in removalHandlers)
            {
                handler.OnEntityRemoved(entity);
            }
        }

        /// <summary>
        /// Applies the same pool-then-notify order as DestroyEntity to each cube that is active.
        /// </summary>
        public void DestroyAll()
        {
            foreach (PlaceValueCube entity in GetEntities())
            {
                poolManager.Destroy(entity);
                foreach (var handler in removalHandlers)
                {
                    handler.OnEntityRemoved(entity);
                }
            }
        }
    }
}
