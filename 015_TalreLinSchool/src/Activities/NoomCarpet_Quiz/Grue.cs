/*
 * Holds the stack of bricks waiting to be dropped and a figure carrying the wall width, under a
 * root that sways back and forth. AddBrics pushes the stack up one unit per new brick, so the
 * oldest brick is highest and sits at index 0. The sway starts in Start and is driven each frame
 * by this object's own action manager.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.NoomCarpet_Quiz
{
    public class Grue : MonoBehaviour
    {
        [global::Zenject.Inject] private global::Zenject.IInstantiator instantiator = null;



        #region EDITOR
        [SerializeField] private GameObject m_Root = null;
        [SerializeField] private GameObject m_RootBrics = null;
        [SerializeField] private GameObject m_RootPerso = null;
        [SerializeField] private ValuableBase m_VlbPersoPrefab = null;
        #endregion



        // Number
        private List<ValuableBase> m_LBrics = new List<ValuableBase>();
        public List<ValuableBase> LBrics { get { return m_LBrics; } }

        /// <summary>
        /// Add a brics
        /// </summary>
        /// <param name="_vlb"></param>
        public void AddBrics(ValuableBase _vlb)
        {
            GameObject Go = _vlb.gameObject;
            Go.transform.parent = m_RootBrics.transform;
            Go.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));

            /* Init Position */
            int Value = _vlb.IntValue;
            // Offset by half the value, e.g. -2 for a value of 4, and placed at y 0.
            Vector3 Pos = new Vector3(-Value * 0.5F, 0, 0);
            Go.transform.localPosition = Pos;

            /* Anim Bricks */
            for (int i = 0; i < m_LBrics.Count; i++)
            {
                // Earlier bricks rise one unit each, so the newest always sits at y 0.
                m_LBrics[i].transform.localPosition += new Vector3(0, 1, 0);
            }

            /* Memo */
            m_LBrics.Add(_vlb);
        }

        void Start()
        {
            m_ActMgr.Start();
            m_ActMgr.Add(ActBalance());
        }

        void Update()
        {
            m_ActMgr.Update();
        }

        private ActionMgr m_ActMgr = new ActionMgr();

        private ActionBase ActBalance()
        {
            // Loops forever, going from +10 to -10 degrees in 3 s and back again, each leg eased
            // CubicInOut.
            ActionSerie Res = new ActionSerie() { m_IsLooping = true };
            float Angle = 10F;
            float Duration = 3F;
            ActionInterpolate ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.CubicInOut, Angle, -Angle, Duration);
            ActInt.m_UpdateValue += () => { m_Root.SetZRot(ActInt.GetValue(), true); };
            ActionInterpolate ActInt2 = new ActionInterpolate(VALROVIA.Core.Math.Ease.CubicInOut, -Angle, Angle, Duration);
            ActInt2.m_UpdateValue += () => { m_Root.SetZRot(ActInt2.GetValue(), true); };

            Res.AddAction(ActInt);
            Res.AddAction(ActInt2);

            return Res;
        }


        public void CreatePerso(int _value)
        {
            m_RootPerso.ClearAllChild();

            ValuableBase VlbPerso = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPersoPrefab);
            VlbPerso.SetValue(_value, 1000F);
            VlbPerso.transform.parent = m_RootPerso.transform;
            VlbPerso.transform.localPosition = new Vector3(0, 0, -0.5F);
        }

        public void Reset()
        {
            // Clears only the bricks and the figure; the sway keeps running.
            m_RootBrics.ClearAllChild();
            m_RootPerso.ClearAllChild();

            m_LBrics.Clear();
        }
    }
}
