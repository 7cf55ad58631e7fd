/*
 * Pre-builds a fixed-size array of inactive cubes per place and hands them out by toggling an
 * active flag instead of creating objects at run time. Awake first gathers child pool handlers,
 * then builds one pool per configured entry with the colour and scale the cube settings give that
 * place, telling each handler about every new pool; the handlers must be gathered first because
 * CreatePool notifies them. The Instantiate overloads activate the first idle cubes, and Destroy
 * returns a cube by hiding it and restoring its colour and position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Entity
{
    public class PlaceValueEntityPoolManager : MonoBehaviour
    {
        [Serializable] public class Settings
        {
            [SerializeField] private PlaceValueCube prefab = null;
            [SerializeField] private List<Pool> pools = null;

            public IEnumerable<Pool> Pools => pools;
            public PlaceValueCube Prefab => prefab;

            /// <summary>
            /// Reads poolMap, which only OnAfterDeserialize fills; an unknown place throws.
            /// </summary>
            public Pool GetPoolSetting(int place) => poolMap[place];

            private Dictionary<int, Pool> poolMap = new Dictionary<int, Pool>();

            public void OnBeforeSerialize()
            {
            }

            public void OnAfterDeserialize()
            {
                poolMap.Clear();
                // With duplicate places the last entry wins.
                pools.ForEach(pool => poolMap[pool.place] = pool);
            }

            [Serializable] public class Pool
            {
                public int place;
                public int poolSize;
                public PlaceValueCube prefab;
            }
        }

        [SerializeField, InjectOptional] private Settings settings = null;
        [SerializeField, InjectOptional] private PlaceValueEntityManager.Settings cubeSettings = null;
        [SerializeField] private bool nameEntities = false;

        private List<IPlaceValueEntityPoolHandler> handlers;
        /// <summary>
        /// Set once Awake has built every pool.
        /// </summary>
        public bool initialized;

        private void Awake()
        {
            this.InitializeHandlers();
            this.InitializePools();
            this.initialized = true;
        }

        private void InitializeHandlers()
        {
            // An existing handler list is kept and added to.
            this.handlers = this.handlers ?? new List<IPlaceValueEntityPoolHandler>();
            this.handlers.AddRange(GetComponentsInChildren<IPlaceValueEntityPoolHandler>());
        }

        private void InitializePools()
        {
            foreach (var pool in this.settings.Pools)
            {
                var cubeSetting = cubeSettings.GetSetting(pool.place);
                this.CreatePool(pool.prefab, pool.place, pool.poolSize, cubeSetting.color, cubeSetting.scale);
            }
        }

        /// <summary>
        /// Pools keyed by place; creating a pool for a place that already has one replaces its
        /// array.
        /// </summary>
        private Dictionary<int, PlaceValueCube[]> poolMap = new Dictionary<int, PlaceValueCube[]>();

        public PlaceValueCube[] GetEntities(int place)
        => this.poolMap[place];

        public IEnumerable<PlaceValueCube> GetEntities()
        {
            foreach (var pool in this.poolMap)
            {
                foreach (var placeValueCube in pool.Value)
                {
                    yield return placeValueCube;
                }
            }
        }

        /// <summary>
        /// Counts active cubes by scanning the whole pool.
        /// </summary>
        public int GetEntityCount(int place)
        => this.poolMap[place].Where(e => e.active).Count();

        public void CreatePool(PlaceValueCube prefab, int place, int size, Color color, Vector3 scale)
        {
            // The prefab is deactivated first so every copy starts inactive, as Unity's
            // Instantiate copies the active state; this changes the prefab object itself.
            prefab.gameObject.SetActive(false);
            prefab.SetProperties(place, color, scale);

            var entities = this.poolMap[place] = new PlaceValueCube[size];
            for (int i = 0; i < size; i++)
            {
                var entity = Instantiate(prefab, this.transform);
                entity.SetProperties(place, color, scale);

                // Cached object toggled by Instantiate and Destroy.
                entity.gameObjectCache = entity.gameObject;

                entities[i] = entity;
                if (this.nameEntities)
                {
                    // Place 2, index 5 becomes "Cube_2_5".
                    entity.name = $"Cube_{place}_{i}";
                }
            }

            foreach (var handler in handlers)
            {
                handler.OnPlaceValueEntityPoolCreated(entities);
            }
        }

        /// <summary>
        /// Linear scan for the first inactive cube; returns null when all are in use. A call with
        /// only a place picks this overload over the one below, as C# prefers a candidate needing
        /// no default argument.
        /// </summary>
        public PlaceValueCube Instantiate(int place)
        {
            var pool = this.poolMap[place];
            for (int i = 0, len = pool.Length; i < len; i++)
            {
                var entity = pool[i];
                if (!entity.active)
                {
                    entity.active = true;
                    entity.gameObjectCache.SetActive(true);

                    return entity;
                }
            }

            // Return null if we didn't find an inactive entity.
            return null;
        }

        /// <summary>
        /// Lazy: cubes are activated only as the result is enumerated. j carries over between
        /// requests, so the scan resumes where it left off, and once it reaches the end the
        /// remaining requests yield nothing; a pool with two idle cubes asked for three gives two.
        /// </summary>
        public IEnumerable<PlaceValueCube> Instantiate(int place, int count = 1)
        {
            var pool = this.poolMap[place];
            for (int i = 0, j = 0; i < count; i++)
            {
                for (int len = pool.Length; j < len;)
                {
                    var entity = pool[j];
                    if (!entity.active)
                    {
                        entity.active = true;
                        entity.gameObjectCache.SetActive(true);

                        yield return entity;

                        // j is not advanced after a hit, but that cube is now active and is
                        // skipped on the next pass.
                        break;
                    }

                    j++;
                }
            }
        }

        public void Destroy(PlaceValueCube entity)
        {
            // Hides the cube and marks it idle, then restores its original colour and moves it to
            // the world origin.
            entity.gameObjectCache.SetActive(false);
            entity.active = false;
            entity.SetColor(entity.OriginalColor);
            entity.transform.position = Vector3.zero;
        }
    }
}
