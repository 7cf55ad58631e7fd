/*
 * Turns touches into ejected objects: a touch starts or extends a count, and Update waits until
 * m_TouchTimer seconds pass after the last touch. Compute_LL then checks every authorization
 * delegate, creates the object and raises the eject callbacks. The generic subclass creates a T
 * through CreateT and also raises the component event that MultiPipeBase listens to. Cancel
 * abandons a pending count.
 */
using System;
using System.Linq;
using TalreLin.School.Core.Tools.Pipes2D;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes
{
    public class EventGOPipe : UnityEngine.Events.UnityEvent<GameObject, PipeBase> {}

    //Base abstract class for a pipe
    public abstract class PipeBase : MonoBehaviour, IPipe
    {

        public abstract Type pipeType
        {
            get;
        }


        /// <summary>
        /// Raised on every touch through OnClickAction, before any ejection.
        /// </summary>
        public event Action<IPipe> onClick;

        [Inject]
        protected IInstantiator instantiator;
        
        [SerializeField]
        protected float m_TouchTimer = 1f;
        public int m_Increment = 1;
        public float ForceValue { get { return m_ForceValue; } }
        [SerializeField] bool useNumericalInput = true;
        public bool UseNumericalInput { get { return useNumericalInput; } }
        protected float m_Count = 0f;
        protected bool m_IsTouching = false;
        protected float m_TimeStamp;
        [SerializeField] protected Touchable m_Tch;
        [SerializeField]
        protected float m_ForceValue = 0;

        public EventGOPipe m_EvtEjectWithPipe = new();

        public Action<GameObject, Vector3> m_OnEject;

        public EventGO m_EvtEject;

        /// <summary>
        /// Each attached delegate is called with ForceValue; a single false result blocks ejection.
        /// </summary>
        public Func<float, bool> EventAuthorizationPipe;

        // Use this for initialization
        void Start()
        {
            Init();
        }


        protected virtual void Init()
        {
            m_Tch.m_TouchDown += OnClick;
        }

        public Touchable GetTouchable()
        {
            return m_Tch;
        }
        //On click, create pipe

        protected virtual void OnClick()
        {
            m_IsTouching = true;
            // With a forced value the count becomes ForceValue and the stamp moves ahead, so
            // Update fires after 2 × m_TouchTimer + 1 seconds, which is 3 s with the default
            // timer. Otherwise each touch adds m_Increment and restarts the timer, so three quick
            // taps with increment 1 eject a count of 3.
            if (m_ForceValue != 0)
            {
                m_Count = m_ForceValue;
                m_TimeStamp = Time.time + m_TouchTimer + 1;
            }
            else
            {
                m_TimeStamp = Time.time;
                m_Count += m_Increment;
            }

            OnClickAction();
        }

        public void OnClickAction()
        {
            onClick?.Invoke(this);
        }

        void Update()
        {
            if (m_IsTouching)
            {
                if (Time.time - m_TimeStamp > m_TouchTimer)
                {
                    Compute_LL();
                }
            }
        }

        protected virtual void Compute_LL(Vector3 _DecalEject = default(Vector3))
        {
            // A refusal returns before m_IsTouching is cleared, so the check runs again on later
            // frames.
            if (EventAuthorizationPipe != null && EventAuthorizationPipe.GetInvocationList().Cast<Func<float, bool>>().Any(funcAuthorization => !funcAuthorization(ForceValue)))
                return;

            var go = CreateGo(m_Count);
            // Reset right after creation so the next touch starts a new count.
            m_Count = 0;
            m_IsTouching = false;
            go.transform.position = transform.position;
            m_OnEject?.Invoke(go, _DecalEject);
            m_EvtEject?.Invoke(go);
            m_EvtEjectWithPipe?.Invoke(go, this);
        }

        public abstract void CreateNumsByInput(int val);

        public abstract void CreateNumByClick();

        //Create the tube
        public virtual GameObject CreateGo(float _count)
        {
            // Returns an empty GameObject; subclasses supply the real object.
            return new GameObject();
        }

        public virtual void SetForceValue(float _value)
        {
            m_ForceValue = _value;
        }

        public virtual void Cancel()
        {
            // Clearing the touch flag and count stops Update from ejecting.
            m_IsTouching = false;
            m_TimeStamp = Time.time;
            m_Count = 0;
        }
    }
    
    public class PipeBase<T> : PipeBase, IPipe<T> where T : MonoBehaviour
    {
        public override Type pipeType => typeof(T);

        public Action<T> onCreateObject;
        
        public EventCpt m_EvtEjectCpt;

        public override void CreateNumsByInput(int val)
        {
        }

        public override void CreateNumByClick()
        {
        }

        /// <summary>
        /// CreateT returns null here, so a subclass must override it before this works. The new
        /// object is placed at the pipe and reported to onCreateObject and m_EvtEjectCpt before
        /// Compute_LL raises its own events.
        /// </summary>
        public override GameObject CreateGo(float _count)
        {
            var createdObject = CreateT(_count);
            createdObject.gameObject.transform.position = transform.position;
            onCreateObject?.Invoke(createdObject);
            m_EvtEjectCpt?.Invoke(createdObject);
            
            return createdObject.gameObject;
        }

        public virtual T CreateT(float _count)
        {
            return default;
        }
    }

}
