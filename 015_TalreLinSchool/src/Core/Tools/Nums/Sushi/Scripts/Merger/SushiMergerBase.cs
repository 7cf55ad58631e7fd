/*
 * Connects a SushiSpot to overridable handlers: Awake subscribes to the spot's compute, exit, stay
 * and enter callbacks and OnDestroy removes them. Each base handler only forwards to the matching
 * public event, passing this merger and the piece, so subclasses override a handler and call the
 * Dispatch helper when they want listeners notified.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    [RequireComponent(typeof(SushiSpot))]
    public class SushiMergerBase : MonoBehaviour
    {
        [SerializeField]
        protected SushiSpot m_NSpot;

        [SerializeField]
        protected SushiMergeableBase m_sushiMergeable;

        public SushiMergeableBase Mergeable => m_sushiMergeable;

        public event System.Action<SushiMergerBase, SushiMergeableBase> onEnter;
        public event System.Action<SushiMergerBase, SushiMergeableBase> onStay;
        public event System.Action<SushiMergerBase, SushiMergeableBase> onExit;
        public event System.Action<SushiMergerBase, SushiMergeableBase> onMerge;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Subclasses with their own Awake call this to get the same subscriptions.
        /// </summary>
        protected virtual void Init()
        {
            m_NSpot.m_OnCompute += Merge;
            m_NSpot.m_OnExit += Exit;
            m_NSpot.m_OnStay += Stay;
            m_NSpot.m_OnEnter += Enter;
        }

        /// <summary>
        /// Unsubscribes the same handlers so a destroyed merger receives no more callbacks from the
        /// spot.
        /// </summary>
        protected void OnDestroy()
        {
            m_NSpot.m_OnCompute -= Merge;
            m_NSpot.m_OnExit -= Exit;
            m_NSpot.m_OnStay -= Stay;
            m_NSpot.m_OnEnter -= Enter;
        }

        protected void DispatchEventOnEnter(SushiMergeableBase _mergeable)
        {
            onEnter?.Invoke(this, _mergeable);
        }
        protected void DispatchEventOnStay(SushiMergeableBase _mergeable)
        {
            onStay?.Invoke(this, _mergeable);
        }
        protected void DispatchEventOnExit(SushiMergeableBase _mergeable)
        {
            onExit?.Invoke(this, _mergeable);
        }

        protected void DispatchEventOnMerge(SushiMergeableBase _mergeable)
        {
            onMerge?.Invoke(this, _mergeable);
        }

        protected virtual void Exit(SushiMergeableBase _mergeable)
        {
            DispatchEventOnExit(_mergeable);
        }

        protected virtual void Stay(SushiMergeableBase _mergeable)
        {
            DispatchEventOnStay(_mergeable);
        }

        protected virtual void Enter(SushiMergeableBase _mergeable)
        {
            DispatchEventOnEnter(_mergeable);
        }

        protected virtual void Merge(SushiMergeableBase _mergeable)
        {
            DispatchEventOnMerge(_mergeable);
        }

        protected virtual bool AreMergeable(SushiMergeableBase _m1, SushiMergeableBase _m2)
        {
            // Default rule: two pieces are compatible when either factor matches, for example 3 by
            // 2 and 3 by 5.
            return _m1.Multiplier == _m2.Multiplier || _m1.Multiplicand == _m2.Multiplicand;
        }
    }
}
