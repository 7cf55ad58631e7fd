/*
 * Base behaviour for an object placed on a number line that receives valuables dropped on a spot.
 * Start runs the action manager, hooks the spot's compute, stay and exit callbacks, attaches to
 * the number line if one is set, then calls Init. Update ticks the action manager and then the Up
 * hook. The base AddToPipe only deregisters the valuable from the trash, while RefreshPos, Init
 * and Up are empty for subclasses to fill.
 */
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using DG.Tweening;
namespace TalreLin.School.Core.Tools.NbrLine
{
    public class PipeNbrLineBase : MonoBehaviour
    {
        [SerializeField] protected NbrLineD.NbrLine m_NbrLine;
        [SerializeField] protected Nums.IntegerNums.Scripts.LaserDisplayer laserDisplayer;
        [SerializeField] protected ValuableSpot m_VlbSpot;
        [SerializeField] protected RendererAnchor m_RA;
        protected ValuableBase m_CurrentV;
        protected ValuablesAggregate m_CurrentValuablesAggregate;
        [SerializeField] protected RendererAnchor m_RootVlb;
        protected bool m_IsHide;
        public System.Action m_OnStartFilling;
        public System.Action m_OnEndFilling;
        public UnityEngine.Events.UnityEvent m_EvtStartFilling;
        public UnityEngine.Events.UnityEvent m_EvtEndFilling;
        public bool IsHide { get { return m_IsHide; } }
        public ValuableSpot Vlbspot
        {
            get
            {
                return m_VlbSpot;
            }
        }

        public ValuableBase CurrentVlb
        {
            get
            {
                return m_CurrentV;
            }

        }

        [SerializeField] public GameObject m_Sign;
        void Start()
        {
            m_ActMgr.Start();
            m_VlbSpot.m_OnCompute += AddToPipe;
            m_VlbSpot.m_OnStay += OnStay;
            m_VlbSpot.m_OnExit += OnExit;
            if (m_NbrLine != null)
            {
                // AttachtoNbrLine runs before Init, so subclass Init code sees the line already
                // set and RefreshPos already called.
                AttachtoNbrLine(m_NbrLine);
            }
            Init();
        }

        protected ActionMgr m_ActMgr = new ActionMgr();

        [SerializeField] public TalreLin.School.Core.Tools.Poubelle.Trash trash;

        void OnStay(ValuableBase _vlb)
        {
            // While a valuable hovers, the sign pulses between 0.75 and 1.25 times its size, one
            // cycle about every 3.14 s of real time.
            if (m_Sign != null)
            { m_Sign.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin(Time.realtimeSinceStartup * 2) * 0.25f; }
        }
        void OnExit(ValuableBase _vlb)
        {
            if (m_Sign != null)
            { m_Sign.transform.localScale = Vector3.one; }
        }
        protected virtual void Init()
        {
        }
        public void Hide(bool _v)
        {
            m_RA.gameObject.SetActive(!_v);
            m_IsHide = _v;
        }

        void Update()
        {
            m_ActMgr.Update();
            Up();
        }
        protected virtual void Up()
        {
        }

        protected virtual void SetPos_LL(int _value)
        {
            // The object is parented to the box for the value but placed on the next slot, clamped
            // to Range(): value 9 with range 10 uses slot 10, and so does value 10.
            transform.parent = m_NbrLine.GetBxFromValue(_value).transform;
            transform.localScale = Vector3.one;
            var idBx = _value + 1;
            idBx = Mathf.Min(idBx, m_NbrLine.Range());
            var slot = m_NbrLine.GetSlot(idBx);
            Vector3 pos = slot.transform.position;
            transform.position = pos;
            m_RA.Compute();
            var localPos = transform.localPosition;
            transform.localPosition = localPos;
        }
        protected virtual void AddToPipe(ValuableBase _vlb)
        {
           // trash must be assigned, since it is dereferenced for every valuable computed.
           trash.DeregisterCpt(_vlb);
        }
        protected virtual void AttachtoNbrLine(NbrLineD.NbrLine _line)
        {
            m_NbrLine = _line;
            RefreshPos();
        }
        public virtual void RefreshPos()
        {
        }

        public virtual void Reset()
        {
            m_CurrentV = null;
            m_CurrentValuablesAggregate = null;
        }
        public void Clear()
        {
            m_ActMgr.Clear();
            // Clear destroys the held valuable's object; Reset on its own only drops the
            // references.
            if (m_CurrentV != null)
            {
                Destroy(m_CurrentV.gameObject);
            }
            Reset();
        }
    }
}
