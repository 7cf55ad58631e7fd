/*
 * Destroys every sushi the injected manager lists when ClearScene is called, raising
 * OnSushiDestroyed for each one before destroying its GameObject.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiSceneCleaner : MonoBehaviour, ISushiDestructor
    {
        [Inject] private SushiManager sushiManager;
        
        public event Action<Sushi> OnSushiDestroyed;

        public void ClearScene()
        {
            // ToList takes a snapshot because a subscriber such as SushiManager.RemoveSushi can
            // remove entries from the list during enumeration, which would otherwise throw.
            foreach (var sushi in sushiManager.Sushis.ToList())
            {
                OnSushiDestroyed?.Invoke(sushi);
                Destroy(sushi.gameObject);
            }
        }
        
        private void OnDestroy()
        {
            OnSushiDestroyed = null;
        }
    }
}
