/*
 * Base wave of spawned entities. Launch either instantiates the prefab list or adopts given
 * transforms, and parents them under a container. The default IsOver waits until every entity has
 * been destroyed, and End destroys whatever is left. RodWave overrides these to track cuts
 * instead.
 */
using System;
using System.Collections.Generic;
using TalreLin.Entities;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
	public class Wave : EntityProperty
    {
        [Inject] private IInstantiator instantiator;
        [SerializeField] private Transform entityContainer;
        [SerializeField] protected List<Transform> entityPrefabs;
        protected List<Transform> entities = new List<Transform>();
        public List<Transform> Entities => entities;

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        public virtual void Launch(Transform entityContainer = null)
        {
            // A passed container wins, and the serialized one is used otherwise.
            entityContainer = (entityContainer) ? entityContainer : this.entityContainer;
            entities.Clear();
            foreach (Transform prefab in entityPrefabs)
            {
                Transform entity = instantiator.InstantiatePrefab(prefab).transform;
                entities.Add(entity);
                entity.transform.SetParent(entityContainer);
            }
        }

        /// <summary>
        /// Adopts existing objects instead of spawning, replacing any entities held before.
        /// </summary>
        public virtual void Launch(List<Transform> entities, Transform entityContainer = null)
        {
            entityContainer = (entityContainer) ? entityContainer : this.entityContainer;
            this.entities.Clear();
            foreach (Transform entity in entities)
            {
                this.entities.Add(entity);
                entity.transform.SetParent(entityContainer);
                // Each adopted entity gets a random tilt on Z of at least -10 and below 10
                // degrees, since the integer Random.Range leaves out its upper bound.
                entity.gameObject.SetZRot(UnityEngine.Random.Range(-10, 10), true);
            }
        }

        public virtual bool IsOver()
        {
            // Destroyed Unity objects compare equal to null, so the wave is over once none of its
            // entities are still alive. An empty list also counts as over.
            return entities.FindAll(e => e != null).Count == 0;
        }

        public virtual void End()
        {
            // Entities that are already destroyed are skipped, so nothing is destroyed twice.
            entities.ForEach(e => { if (e) Destroy(e.gameObject); });
            entities.Clear();
        }
    }
}
