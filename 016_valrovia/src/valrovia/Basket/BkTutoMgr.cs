/*
 * Keeps a list of BkTutoBase components that can be registered and unregistered, and exposes
 * itself through a static Instance set in Start. GetTuto finds an entry by exact type, and
 * ResetAllTuto forwards to the counting tutorial found among the children.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket {
    /// <summary>
    /// gere les tuto genant sur tous les jeu talrelin.
    /// </summary>
    public class BkTutoMgr : MonoBehaviour
    {

        public static BkTutoMgr Instance;

        public List<BkTutoBase> tutos;

        public GameObject m_Hand;

        public BkTutoClicListPosition_Counting m_TutoClicListPosition_Counting;
        /// <summary>
        /// A repeated registration is ignored with a warning, so the list never holds the same
        /// object twice through this method.
        /// </summary>
        public void Register(BkTutoBase tutoBase)
        {
            if (!tutos.Contains(tutoBase))
                tutos.Add(tutoBase);
            else
                Debug.LogWarning("TutoBase '" + tutoBase.name + "' already registered");
        }

        public void Unregister(BkTutoBase tutoBase)
        {
            if (tutos.Contains(tutoBase))
                tutos.Remove(tutoBase);
            else
                Debug.LogWarning("TutoBase '" + tutoBase.name + "' not registered");
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of T is not found; returns null when nothing
        /// matches.
        /// </summary>
        public T GetTuto<T>() where T : BkTutoBase
        {
            return (T)tutos.Find(t => t.GetType() == typeof(T));
        }

        // Use this for initialization
        void Start()
        {
            // Instance stays null until this Start runs, and a later Start on another manager
            // overwrites it.
            Instance = this;
            m_TutoClicListPosition_Counting = GetComponentInChildren<BkTutoClicListPosition_Counting>();
        }


        /// <summary>
        /// If Start found no child of that type, the field is null and this call throws.
        /// </summary>
        public void ResetAllTuto()
        {
            m_TutoClicListPosition_Counting.ResetLastClicTime();
        }
    }
}
