/*
 * Takes a valuable dropped on the number box's pipe and animates it being poured into the box one
 * unit at a time. SetVlb accepts the drop, and Compute queues an ActionSerie on the shared
 * ActionMgr. Update ticks that manager every frame and clears m_IsFilingBox once it is empty. Each
 * unit spawns an m_NumOne copy that flies to the next slot of the current box while the input's
 * shown value drops. EndCompute then passes the input's full value to the box as its answer.
 * AttachToNumBox wires the box events that keep the pipe parented under the current box's column.
 */
using System;
using TalreLin.School.Core.Tools.NbrLineD;
using TalreLin.School.Core.TagIcons;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Events;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Core.Tools.NumBox
{
    public class PipeBox : ValuableSpot
    {
        [Inject]
        protected IInstantiator instantiator;

        [Inject]
        protected TagIconBundle m_TagIcoBk;

        public NumBoxBase m_NBx;
        /// <summary>
        /// The valuable being poured. It is parented to the pipe during a fill, then either
        /// destroyed when its value reaches zero or rejected back out at the end.
        /// </summary>
        protected ValuableBase m_CurrentInput;

        /// <summary>
        /// Started in Awake and ticked in Update. Its emptiness is what clears the filling flag.
        /// </summary>
        protected ActionMgr m_ActMgr = new ActionMgr();

        [SerializeField]
        protected GameObject m_NumOne;
        [SerializeField]
        protected GameObject m_Rnd;

        /// <summary>
        /// True from Compute_LL until the final step of the fill series. While it is set, new drops
        /// are rejected.
        /// </summary>
        protected bool m_IsFilingBox = false;

        protected string m_UnitName = "";

        private Texture2D m_UnitTexture = null;

        public bool IsFilling => m_IsFilingBox;

        protected Touchable m_TchToAdd = null;

        public Action m_OnEnd = null;

        /// <summary>
        /// Holds the input value captured in ComputeAct_LL, which EndCompute passes to SetAnswer.
        /// </summary>
        protected int m_LastValue = 0;

        [SerializeField]
        protected bool m_IsHide = false;

        public bool IsHide => m_IsHide;
	
		public Eventbool m_EvtFill;
		public Eventbool m_EvtFillIvt;

        public Action<bool> m_OnFill=null;
        /// <summary>
        /// Zero means no cap. Otherwise the count poured is limited so the box's internal value
        /// does not pass it.
        /// </summary>
        [SerializeField]
        protected int m_MaxValue = 0;
    
        /// <summary>
        /// Chosen per fill in ComputeAct_LL and handed to every flying unit. The slow and fast
        /// values below feed that choice.
        /// </summary>
        protected float m_SpeedToAddOne = 2.0f;
        protected float m_SlowSpeedToAddOne = 2.0f;
        protected float m_FastSpeedToAddOne = 5.0f;

        /// <summary>
        /// When set, the custom speed replaces the automatic choice. Both properties are
        /// write-only.
        /// </summary>
        private bool m_overrideSpeedToAddOne;
        public bool OverrideSpeedToAddOne { set => m_overrideSpeedToAddOne = value; }
        private float m_customSpeedToAddOne;
        public float CustomSpeedToAddOne { set => m_customSpeedToAddOne = value; }

        private void Awake()
        {
            m_ActMgr.Start();
            if (m_NBx!=null)
                AttachToNumBox(m_NBx);
        }

        protected void NotifyPipeables(ValuableBase _valuable)
        {
            foreach(IPipePlugable pp in _valuable.gameObject.GetComponentsRecu<IPipePlugable>())
                pp.PlugInPipe();
        }

        /// <summary>
        /// Ignores the box itself and any valuable still parented elsewhere. The base spot is
        /// updated even while hidden, but no fill starts then. A drop arriving mid-fill is bounced
        /// back with Reject.
        /// </summary>
        public override void SetVlb(ValuableBase _vlb)
        {
            if (_vlb == m_NBx || _vlb.transform.parent != null)
                return;

            base.SetVlb(_vlb);
            if (m_IsHide)
                return;

            if (m_IsFilingBox == false)
            {
                NotifyPipeables(_vlb);
                m_UnitName = _vlb.GetUnit();
                // When the box's unit is blocked and differs from the input's unit, the generic
                // name is used for both the icon and the box label.
                if(m_NBx.GetUnit() != m_UnitName && m_NBx.UnitBlocked)
                {
                    m_UnitName = "Nums";
                    // On met une icone abstraite.
                }

                // Looked up once per drop and applied to every flying unit in ActAddNum_LL.
                m_UnitTexture = m_TagIcoBk.GetElement(m_UnitName);                
                m_NBx.SetUnitName(m_UnitName);
                m_CurrentInput = _vlb;
                Compute();
                m_TchToAdd = null;
            }
            else
            {
                Reject(_vlb.gameObject);
            }
        }

        private Vector3 m_OriginPos;
        void Start ()
        {
            m_OriginPos = transform.localPosition;
        }

        /// <summary>
        /// Actions run first. The pipe is then pinned back to the local position saved in Start,
        /// undoing any local movement made earlier in the frame.
        /// </summary>
        void Update()
        {
            UpdateDrag();
            m_ActMgr.Update();
            transform.localPosition=m_OriginPos;
            if (m_ActMgr.GetNbAction() == 0)
                m_IsFilingBox = false;
        }

        /// <summary>
        /// Collisions between the pipe and the box collider are ignored when the box has one. Reset
        /// and concat events re-run SetPos, so the pipe follows the current box. New answer
        /// valuables from the box are fed to SetVlb as if dropped.
        /// </summary>
        public virtual void AttachToNumBox(NumBoxBase _nBx)
        {
            m_NBx = _nBx;
            SetPos();
            if(m_NBx.m_BxCol!=null)
            {
                Physics.IgnoreCollision(GetComponent<BoxCollider>(),m_NBx.m_BxCol);
            }
            gameObject.tag = "DoNotBounds";

            m_NBx.m_OnReset += SetPos;
            m_NBx.m_OnConcat += OnConcat;
            m_NBx.m_OnUnConcat += OnUnConcat;

            m_NBx.m_OnNewAnswerVlb += SetVlb;
        }

        protected virtual void OnConcat(Box _bx)
        {
            SetPos();
        }

        protected virtual void OnUnConcat()
        {
            SetPos();
        }

        /// <summary>
        /// Passes the box's mode flag as the reset argument, so in that mode the box is zeroed
        /// before pouring.
        /// </summary>
        public void Compute()
        {
            Compute_LL(m_NBx.m_Mode);
        }

        protected virtual void EndCompute()
        {
            m_NBx.SetAnswer(m_LastValue);

            m_OnEnd?.Invoke();

            SetPos();
        }

        /// <summary>
        /// Announces the fill start on all three channels. It then parents the input under the pipe
        /// and anchors it bottom-middle with 0.5 on z.
        /// </summary>
        protected virtual void Compute_LL(bool _reset)
        {
            m_IsFilingBox = true;
			m_EvtFill?.Invoke(m_IsFilingBox);
			m_EvtFillIvt?.Invoke(!m_IsFilingBox);
            m_OnFill?.Invoke(m_IsFilingBox);
            m_CurrentInput.transform.parent = transform;

            var anchor = instantiator.InstantiateComponent<RendererAnchor>(m_CurrentInput.gameObject);
            anchor.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
            anchor.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
            anchor.m_Auto = true;
            anchor.m_AtRunTime = true;
            anchor.m_Decal = new Vector3(0.0f, 0.0f, 0.5f);
            anchor.Compute();
            if (_reset)
            {
                m_NBx.ForceValue(0);
            }

            SetPos();

            // In quiz mode the target is ten per box in m_lBox. Otherwise it is the box value plus
            // the input. Example: box at 7, input 5, m_MaxValue 10, no m_ValueMax gives nbr 12,
            // limit min(3, 12) = 3, and nbOk clamp(5, 0, min(3, 5)) = 3, so three units are
            // poured.
            int nbr=0;
            if (m_NBx.m_QuizMode)
            {
                nbr = m_NBx.m_lBox.Count * 10;
            }
            else
            {
                nbr = (int)(m_NBx.GetInternalValue() + m_CurrentInput.Value);
            }
                
            int limit = nbr;
            if (m_MaxValue != 0)
            {
                limit = Mathf.Min(m_MaxValue - m_NBx.GetInternalValue(), nbr);
            }
            if (m_NBx.m_ValueMax != -1)
            {
                limit = Mathf.Min((int)m_NBx.m_ValueMax - m_NBx.GetInternalValue(), limit);
            }

            int nbOk = Mathf.Clamp(nbr - m_NBx.GetInternalValue(), 0, Mathf.Min(limit, (int)m_CurrentInput.Value));
            // EndCompute runs only after the whole pouring series ends, so the answer is set once
            // the animation finishes.
            var serie = new ActionSerie();
            serie.AddAction(ComputeAct_LL(nbOk));
            serie.AddAction(EndCompute);
            m_ActMgr.Add(serie);
        }

        protected virtual void SetPos()
        {
            int v = m_NBx.GetCurrentBox().m_Value;
            SetPos_LL(v);
        }

        private void SetPos_LL(int _Value)
        {
            // An even current-box value parents the pipe under column 0 and an odd one under
            // column 1, at that column's origin.
            if (_Value % 2 == 0)
                transform.parent = m_NBx.GetCurrentBox().m_Col0.transform;
            else
                transform.parent = m_NBx.GetCurrentBox().m_Col1.transform;
            transform.localPosition = Vector3.zero;
        }

        protected virtual ActionBase ComputeAct_LL(int _nbr)
        {
            var serie = new ActionSerie();
            // This is the input's full value, not the clamped count, so the answer keeps it even
            // when the cap pours fewer units.
            int Value = (int)m_CurrentInput.Value;
            m_LastValue = Value;

            serie.AddAction(new ActionWait(0.25f));
            int V0 = m_NBx.GetCurrentBox().m_Value;
            int VStart = Mathf.RoundToInt(m_NBx.Value);

            // Example: 20 units use twice the fast speed, i.e. 10. 12 units use the fast speed. 6
            // units into a box at 0 or 10 use fast, while 6 units into a box at 3 use slow.
            if (m_overrideSpeedToAddOne)
                m_SpeedToAddOne = m_customSpeedToAddOne;
            else if (_nbr > 15)
                m_SpeedToAddOne = 2 * m_FastSpeedToAddOne;
            else if ((V0 % 10 == 0 && _nbr >= 5) || _nbr > 10)
                m_SpeedToAddOne = m_FastSpeedToAddOne;
            else
                m_SpeedToAddOne = m_SlowSpeedToAddOne;

            if (_nbr>0)
            {
                for(int IdxAdd=0;IdxAdd<_nbr;IdxAdd++)
                {	int N = IdxAdd;
					
					serie.AddAction(() => SetPos());

                    // When the current box count reaches ten, ComputeLBox gets ((VStart - 1) / 10)
                    // * 10 + 11, which is 11 for VStart 7 and 21 for VStart 17. The pipe is then
                    // re-parented and a one-second pause follows.
                    if(V0 + N == 10 && IdxAdd < _nbr)
                    {
                        serie.AddAction(()=> {
                            m_NBx.ComputeLBox(((VStart - 1) / 10) * 10 + 11, true);
                            SetPos();
                        });
                        serie.AddAction(new ActionWait(1.0f));
                    }

                    serie.AddAction(()=> 
                    {
                        // Value_ is what is left in the input after this unit: input 5 at N 2
                        // leaves 2. A box starting at a multiple of ten gets a decomposition
                        // animation instead of a plain value change.
                        int Value_ = Value - (N + 1);
                        if(V0 % 10 == 0)
                            m_CurrentInput.SetDecompositionAnimationValue(_nbr, Value_);
                        else
                            m_CurrentInput.SetValue(Value_ , 1000.0f);
                            
                        if (Value_ <= 0 && m_CurrentInput!=null) 
                        {
                            UnityEngine.Object.Destroy(m_CurrentInput.gameObject);
                        }
                    });

                    // V0+N is the slot this unit fills. The speed is passed by value now, so later
                    // changes to it do not affect this fill.
                    serie.AddAction(new ActionInsertActionArg<int,float>(ActAddNum_LL, V0+N, m_SpeedToAddOne));

                    // Pauses after the fifth slot fills, but not after the last unit.
                    if (V0 + N + 1 == 5 && IdxAdd < _nbr-1)
                    {
                        serie.AddAction(new ActionWait(0.6f));
                    }
                }
            }
            else
            {
                // With nothing to pour, the input is destroyed with a sound between two
                // half-second waits.
                serie.AddAction(new ActionWait(0.5f));
                serie.AddAction(
                    ()=>
                    {
                        SoundMgr.PlaySoundOnCam("Sounds/chtonk2");
                        UnityEngine.Object.Destroy(m_CurrentInput.gameObject);
                    });
                serie.AddAction(new ActionWait(0.5f));
            }

            // Last step of the series. It re-parents the pipe and announces the fill end. Any
            // input still present, such as one cut short by the cap, loses its anchor and is
            // bounced out.
            var act = new ActionDelegate();
            act.StartActionEvent+=
                () =>
                {
					SetPos();
                    m_IsFilingBox = false;
					m_EvtFill?.Invoke(m_IsFilingBox);
					m_EvtFillIvt?.Invoke(!m_IsFilingBox);
                    m_OnFill?.Invoke(m_IsFilingBox);
                    if(m_CurrentInput!=null)
                    {
                        UnityEngine.Object.Destroy(m_CurrentInput.gameObject.GetComponent<RendererAnchor>());
                        Reject(m_CurrentInput.gameObject);
                        m_CurrentInput.transform.parent = null;
                    }
                };

            serie.AddAction(act);
            return serie;
        }

        /// <summary>
        /// The box is incremented and the target slot hidden before the flight starts. The slot
        /// reappears and the copy is destroyed when the flight ends, in pipe-local coordinates.
        /// </summary>
        protected virtual ActionBase ActAddNum_LL(int _idx, float speedToAddOne)
        {
            var Serie = new ActionSerie();
            var GoNum = instantiator.InstantiatePrefab(m_NumOne);
            int V = _idx;

            GoNum.transform.parent = transform;
            GoNum.transform.localPosition = Vector3.zero;
            GoNum.transform.localScale = Vector3.one;

            GoNum.GetComponent<Renderer>().GetMat().mainTexture = m_UnitTexture;
            
            m_NBx.Add(1);
            // A current-box value of 1 means a fresh box, so the pipe moves to its column 0.
            if(m_NBx.GetCurrentBox().m_Value == 1)
                SetPos_LL(0);

            m_NBx.GetCurrentBox().GetSlot(V).SetActive(false);

            var pos = m_NBx.GetCurrentBox().GetSlot(V).transform.position;
            pos = transform.InverseTransformPoint(pos);
            
            var goTo = new ActionGoTo(GoNum, pos, speedToAddOne,Ease.QuadIn, true);
            
            Serie.AddAction(() => SoundMgr.PlaySoundOnCam("Sounds/chtonk2"));
            Serie.AddAction(goTo);
            Serie.AddAction(
                ()=>
                {                  
                    m_NBx.GetCurrentBox().GetSlot(V).SetActive(true);
                    UnityEngine.Object.Destroy(GoNum);
                    // Hiding mid-fill clears every queued action once this unit lands.
                    if(m_IsHide)
                        m_ActMgr.Clear();
                });
            return Serie;
        }

        protected virtual Vector3 PosEnd(int _v)
        {
            return m_NBx.GetCurrentBox().GetSlot(_v).transform.position;
        }

        /// <summary>
        /// Hiding turns off the renderer object, ends a running fill with the end events, and
        /// detaches the input. The queue is cleared by ActAddNum_LL when its next unit lands.
        /// </summary>
        public virtual void Hide(bool _value)
        {
            m_IsHide = _value;
            m_Rnd.SetActive(_value == false);

            if (_value == true)
            {
                if(m_IsFilingBox==true)
                {
                    m_IsFilingBox = false;
                    m_EvtFill?.Invoke(m_IsFilingBox);
                    m_EvtFillIvt?.Invoke(!m_IsFilingBox);
                    m_OnFill?.Invoke(m_IsFilingBox);
                }

                if (m_CurrentInput != null)
                {
                    UnityEngine.Object.Destroy(m_CurrentInput.gameObject.GetComponent<RendererAnchor>());
                    m_CurrentInput.transform.parent = null;
                }
            }
        }

        /// <summary>
        /// Reuses or adds an anchor, sets a vertical offset of 2, applies it once, unparents the
        /// object and plays a sound. The anchor is then removed, so the placement is applied only
        /// this one time.
        /// </summary>
        protected virtual void Reject(GameObject _go)
        {
            RendererAnchor anchor = _go.GetComponent<RendererAnchor>();
            if (anchor == null)
                anchor = instantiator.InstantiateComponent<RendererAnchor>(_go);
            anchor.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
            anchor.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
            anchor.m_Decal.y = 2.0f;
            anchor.m_Decal.x = 0.0f;
            anchor.Compute();
            _go.transform.parent = null;
            SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.2f);
            UnityEngine.Object.Destroy(anchor);
        }
    }
}
