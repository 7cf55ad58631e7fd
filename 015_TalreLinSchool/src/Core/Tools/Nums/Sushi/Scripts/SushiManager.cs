/*
 * Keeps a list of Sushi objects in step with creator and destructor components: the creators and
 * destructors found in the scene at Awake, plus those found on each newly added sushi, raise
 * events that add sushi to the list or remove them from it. Each add or remove raises
 * OnSushiRegistered or OnSushiUnRegistered. OnDestroy detaches every handler this component
 * attached and clears its own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiManager : MonoBehaviour, ISushiManager
    {
        public event Action<Sushi> OnSushiRegistered;
        public event Action<Sushi> OnSushiUnRegistered;
        
        private List<ISushiCreator> creators = new List<ISushiCreator>();
        private List<ISushiDestructor> destructors = new List<ISushiDestructor>();

        /// <summary>
        /// Serialized so the current registry shows in the Inspector; Sushis hands it out typed as
        /// an enumerable, without add or remove members.
        /// </summary>
        [SerializeField] private List<Sushi> sushis = new List<Sushi>();
        public IEnumerable<Sushi> Sushis => sushis;

        private void Awake()
        {
            // FindObjectsOfType searches every MonoBehaviour in the scene, and OfType keeps the
            // ones that implement each interface.
            RegisterCreators(FindObjectsOfType<MonoBehaviour>().OfType<ISushiCreator>().ToList());
            RegisterDestructors(FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToList());
        }

        /// <summary>
        /// Handler for each registered creator's OnSushiCreated. The Contains check stops a sushi
        /// from being listed or announced twice. Before the sushi is listed, the creators and
        /// destructors on it or its children are hooked up, so that sushi can in turn add or remove
        /// others.
        /// </summary>
        private void AddSushi(Sushi sushi)
        {
            if (!sushis.Contains(sushi))
            {
                RegisterCreators(sushi.GetComponentsInChildren<ISushiCreator>().ToList());
                RegisterDestructors(sushi.GetComponentsInChildren<ISushiDestructor>().ToList());
                sushis.Add(sushi);
                OnSushiRegistered?.Invoke(sushi);
            }
        }

        /// <summary>
        /// Counterpart of AddSushi for destructor events. A sushi that is not in the list is
        /// ignored, so repeated destroy events for it raise OnSushiUnRegistered only once.
        /// </summary>
        private void RemoveSushi(Sushi sushi)
        {
            if (sushis.Contains(sushi))
            {
                UnRegisterCreators(sushi.GetComponentsInChildren<ISushiCreator>().ToList());
                UnRegisterDestructors(sushi.GetComponentsInChildren<ISushiDestructor>().ToList());
                sushis.Remove(sushi);
                OnSushiUnRegistered?.Invoke(sushi);
            }
        }

        private void RegisterCreators(List<ISushiCreator> sushiCreators)
        {
            foreach (var sc in sushiCreators)
            {
                sc.OnSushiCreated += AddSushi;
            }
            
            creators.AddRange(sushiCreators);
        }

        private void UnRegisterCreators(List<ISushiCreator> sushiCreators)
        {
            foreach (var sc in sushiCreators)
            {
                sc.OnSushiCreated -= AddSushi;
            }

            // Except builds a new list without the given entries; as a set operation it also
            // collapses any duplicates left in the rest.
            creators = creators.Except(sushiCreators).ToList();
        }

        private void RegisterDestructors(List<ISushiDestructor> sushiDestructors)
        {
            foreach (var sd in sushiDestructors)
            {
                sd.OnSushiDestroyed += RemoveSushi;
            }
            
            destructors.AddRange(sushiDestructors);
        }

        private void UnRegisterDestructors(List<ISushiDestructor> sushiDestructors)
        {
            foreach (var sd in sushiDestructors)
            {
                sd.OnSushiDestroyed -= RemoveSushi;
            }
            
            destructors = destructors.Except(sushiDestructors).ToList();
        }

        /// <summary>
        /// Unsubscribes from every tracked creator and destructor, so their later events no longer
        /// call into this destroyed component, and then drops external subscribers.
        /// </summary>
        private void OnDestroy()
        {
            UnRegisterCreators(creators);
            UnRegisterDestructors(destructors);

            OnSushiRegistered = null;
            OnSushiUnRegistered = null;
        }
    }
}
