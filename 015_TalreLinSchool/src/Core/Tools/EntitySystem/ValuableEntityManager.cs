/*
 * Tracks every valuable present in the scene and keeps that list in step as valuables are created,
 * sliced, eaten, merged or split apart. It listens to the slicer, to each valuable's eater and to
 * each valuable's aggregate component, adding or removing entries as those events fire. Addition
 * and removal handlers found on the same GameObject are told about each change. The summed value
 * of the tracked list is the figure spawners compare against their cap.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.EntitySystem
{
    public class ValuableEntityManager : MonoBehaviour
    {
        [Inject] private IInstantiator factory;
        private List<ValuableBase> valuables = new();
        [SerializeField] private NumsSlicer numsSlicer;
        /// <summary>
        /// Collected once in Awake, so handler components added to the GameObject later are never
        /// called.
        /// </summary>
        private IEntityRemovalHandler<ValuableBase>[] removalHandlers;
        private IEntityAdditionHandler<ValuableBase>[] additionHandlers;

        private void Awake()
        {
            removalHandlers = GetComponents<IEntityRemovalHandler<ValuableBase>>();
            additionHandlers = GetComponents<IEntityAdditionHandler<ValuableBase>>();
            // The slicer must be assigned in the inspector before Awake runs. OnDestroy removes
            // the same two listeners.
            numsSlicer.m_EvtSlice.AddListener(OnNoomSlicerCreatedNoom);
            numsSlicer.m_EvtDestroy.AddListener(OnBeforeNoomSlicerDestroysNoom);
        }

        public IEnumerable<ValuableBase> GetEntities()
        {
            return valuables;
        }

        public int GetEntitiesCount()
        {
            return valuables.Count;
        }

        /// <summary>
        /// Sums IntValue over tracked entries. For example, valuables worth 10, 10 and 5 give 25.
        /// An empty scene gives 0.
        /// </summary>
        public int GetTotalValueInScene()
        {
            var total = 0;
            foreach (var valuable in valuables)
                total += valuable.IntValue;
            return total;
        }
        
        /// <summary>
        /// Each added valuable gets its eater hooked, so it leaves the list before being eaten. Its
        /// aggregate is hooked so merges and splits update the list.
        /// </summary>
        private void AddEntity(ValuableBase valuableBase)
        {
            var eater = valuableBase.GetComponent<NumsEater>();
            if (eater != null)
                eater.m_EvtBeforeEating.AddListener(OnBeforeNoomsEat);
            
            valuables.Add(valuableBase);
            var valuablesAggregate = valuableBase.gameObject.GetComponentInChildren<ValuablesAggregate>();
            if (valuablesAggregate != null)
            {
                valuablesAggregate.aggregateEvent.AddListener(OnValuablesAggregate);
                valuablesAggregate.exploseEvent.AddListener(OnValuablesExplose);
            }
            // Handlers run after the entity is already in the list and its listeners are attached.
            foreach (var entityAdditionHandler in additionHandlers)
                entityAdditionHandler.OnEntityAdded(valuableBase);
        }

        /// <summary>
        /// The listed valuables are merged into the root, so they stop being tracked one by one.
        /// </summary>
        private void OnValuablesAggregate(ValuablesAggregate _valuableRoot ,List<Valuable> _valuables)
        {
            foreach (var valuable in _valuables)
                RemoveEntity(valuable);
        }
        
        /// <summary>
        /// The reverse of an aggregate: the released valuables are tracked again.
        /// </summary>
        private void OnValuablesExplose(ValuablesAggregate _valuableRoot ,List<Valuable> _valuables)
        {
            foreach (var valuable in _valuables)
                AddEntity(valuable);
        }
        
        /// <summary>
        /// Instantiates through Zenject, so the new object gets its injections, then sets its value
        /// before tracking begins.
        /// </summary>
        public ValuableBase CreateEntity(int amount, ValuableBase outPutPrefab)
        {
            var outPut = factory.InstantiatePrefab(outPutPrefab).GetComponent<ValuableBase>();
            outPut.SetValue(amount);
            AddEntity(outPut);
            return outPut;
        }

        /// <summary>
        /// Pieces produced by slicing are tracked as soon as the slicer reports them.
        /// </summary>
        private void OnNoomSlicerCreatedNoom(Nums.Scripts.Nums noom)
        {
            var valuableBase = noom.GetComponent<ValuableBase>();
            AddEntity(valuableBase);
        }
        
        private void OnBeforeNoomSlicerDestroysNoom(Nums.Scripts.Nums noom)
        {
            var valuableBase = noom.gameObject.GetComponent<ValuableBase>();
            RemoveEntity(valuableBase);
        }

        
        /// <summary>
        /// Runs before the eaten piece disappears, so handlers still see a live object.
        /// </summary>
        private void OnBeforeNoomsEat(Nums.Scripts.Nums noom)
        {
            var valuableBase = noom.gameObject.GetComponent<ValuableBase>();
            RemoveEntity(valuableBase);
        }


        public void RemoveEntity(ValuableBase entity)
        {
            // Handlers run before the entity leaves the list, so they can still find it among
            // GetEntities.
            foreach (var entityRemovalHandler in removalHandlers)
                entityRemovalHandler.OnEntityRemoved(entity);

            valuables.Remove(entity);
            var valuablesAggregate = entity.gameObject.GetComponentInChildren<ValuablesAggregate>();
            if (valuablesAggregate != null)
            {
                valuablesAggregate.aggregateEvent.RemoveListener(OnValuablesAggregate);
                valuablesAggregate.exploseEvent.RemoveListener(OnValuablesExplose);
            }
        }


        /// <summary>
        /// Untracks first so handlers run before the GameObject is destroyed.
        /// </summary>
        public void DestroyEntity(ValuableBase entity)
        {
            RemoveEntity(entity);
            Destroy(entity.gameObject);
        }

        public void DestroyAll()
        {
            // Iterates backward because each DestroyEntity call removes the entry at the current
            // index.
            for (var i = valuables.Count - 1; i >= 0; i--)
                DestroyEntity(valuables[i]);
            valuables.Clear();
        }

        private void OnDestroy()
        {
            numsSlicer.m_EvtSlice.RemoveListener(OnNoomSlicerCreatedNoom);
            numsSlicer.m_EvtDestroy.RemoveListener(OnBeforeNoomSlicerDestroysNoom);
        }
    }
}
