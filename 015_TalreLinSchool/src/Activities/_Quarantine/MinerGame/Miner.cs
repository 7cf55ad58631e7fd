/*
 * Cart that moves along the mine line, tilts while it runs and turns collected valuables into
 * signed steps. When a valuable is dropped on its spot, FillPipe turns it into a step whose sign
 * is the cart's current direction and reports it through m_OnFill. MinerSequencer queues those
 * steps and runs them with Move_LL. The lever is disabled during a move, and m_OnMinerStop fires
 * with the target position once the cart is level again.
 */
using System;
using TalreLin.School.Core.Tools.Levier;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class Miner : MonoBehaviour
    {
        private ActionMgr m_ActMgr = new ActionMgr();
        private int m_Sens = 1;
        [SerializeField] private GameObject m_Root;
        [SerializeField] private ValuableSpot m_VlbSpot;
        [SerializeField] private TextMesh m_TextM;
        [SerializeField] private Levier m_Levier;
        [SerializeField] private GameObject m_SignPlus, m_SignMoins;
        public Action<int> m_OnFill;
        public Action<Vector3> m_OnMinerStop;

        public int Sens
        {
            get { return m_Sens; }
        }

        public Levier Levier
        {
            get { return m_Levier; }
        }

        private void Start()
        {
            m_ActMgr.Start();

            m_VlbSpot.m_OnCompute += FillPipe;
        }

        private void Update()
        {
            m_ActMgr.Update();
        }

        public void Move(Vector3 _from, Vector3 _to)
        {
            // Clearing first drops any running move, so the new move starts from the given
            // position instead of waiting in a queue.
            m_ActMgr.Clear();
            m_ActMgr.Add(Move_LL(_from, _to));
        }

        /// <summary>
        /// Builds the full move without starting it: lever off, then slide and tilt together, then
        /// a one-second return to level, then lever on and the stop callback. Time grows with
        /// distance at 0.075 s per unit, so three steps of 3.1 units take 0.6975 s, and the tilt
        /// peaks after 30% of that.
        /// </summary>
        public ActionBase Move_LL(Vector3 _from, Vector3 _to)
        {
            ActionSerie aSq = new ActionSerie();

            ActionDelegate aOn = new ActionDelegate();
            aOn.StartActionEvent += () => { m_Levier.SetIsActivated(false); };

            float duration = Mathf.Abs(_from.x - _to.x) * 0.075f;
            ActionParallel aPara = new ActionParallel();
            aPara.AddAction(AccelerateRot(duration * .3f));
            aPara.AddAction(Move_LLL(_from, _to, duration));

            ActionDelegate aOff = new ActionDelegate();
            aOff.StartActionEvent += () =>
            {
                m_Levier.SetIsActivated(true);
                if (m_OnMinerStop != null) m_OnMinerStop(_to);
            };

            aSq.AddAction(aOn);
            aSq.AddAction(aPara);
            aSq.AddAction(StopRot(1f));
            aSq.AddAction(aOff);

            return aSq;
        }

        private ActionBase Move_LLL(Vector3 _from, Vector3 _to, float _duration)
        {
            ActionSerie aSq = new ActionSerie();

            ActionInterpolateVec3 ActInt =
                new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, _from, _to, _duration);
            ActInt.m_UpdateValue += () => { transform.localPosition = ActInt.GetValue(); };

            aSq.AddAction(ActInt);

            return aSq;
        }

        private ActionBase AccelerateRot(float _duration)
        {
            ActionSerie aSq = new ActionSerie();

            float begin = 0f;
            // The tilt leans 15 degrees in the direction read when the action is built; a later
            // SetSens doesn't change a move that already exists.
            float end = 15F * m_Sens;
            ActionInterpolate ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadOut, begin, end, _duration);
            ActInt.m_UpdateValue += () => { m_Root.SetZRot(ActInt.GetValue()); };

            aSq.AddAction(ActInt);

            return aSq;
        }

        private ActionBase StopRot(float _duration)
        {
            ActionSerie aSq = new ActionSerie();

            float begin = 15F * m_Sens;
            float end = 0f;
            ActionInterpolate ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.ExpoOut, begin, end, _duration);
            ActInt.m_UpdateValue += () => { m_Root.SetZRot(ActInt.GetValue()); };

            aSq.AddAction(ActInt);

            return aSq;
        }

        public void SetCompteurValue(int _val)
        {
            m_TextM.text = _val.ToString();
        }

        public void SetSens(bool _value)
        {
            m_Sens = _value ? 1 : -1;
            m_SignPlus.SetActive(_value);
            m_SignMoins.SetActive(!_value);
        }

        public void FillPipe(ValuableBase _vlb)
        {
            // The valuable's magnitude takes the cart's sign: -4 becomes 4 in plus mode and stays
            // -4 in minus mode. The valuable is destroyed before listeners run.
            int value = Mathf.Abs(_vlb.IntValue) * m_Sens;

            Destroy(_vlb.gameObject);

            if (m_OnFill != null)
                m_OnFill(value);
        }
    }
}
