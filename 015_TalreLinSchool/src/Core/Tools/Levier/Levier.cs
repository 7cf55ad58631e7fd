/*
 * A two-state lever driven by touch. A touch down calls Toggle, which queues an action series in
 * the lever's own ActionMgr. The series first commits the new state, firing every Unity event and
 * C# callback, and recolours the lever. It then eases the rotation from the current z angle to
 * plus or minus m_AngleBorn. SetIsOn applies a state and snaps colour and rotation at once.
 * SetIsActivated drops any running animation and switches to m_UnActivatedColor when deactivated.
 * The ActionMgr is ticked from Update, which is what makes the animation advance.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.Levier
{
    public class Levier : MonoBehaviour {
        [SerializeField]
        private GameObject m_Root = null;

        [SerializeField]
        private GameObject m_RootLevier = null;

        [SerializeField]
        private GameObject m_Socle = null;

        [SerializeField]
        private Renderer m_Levier = null;

        [SerializeField]
        private Renderer m_Boule = null;

        [SerializeField]
        private Touchable m_Tch = null;

        /// <summary>
        /// Tilt in degrees on either side of upright: on rests at +m_AngleBorn and off at
        /// -m_AngleBorn.
        /// </summary>
        [SerializeField]
        private float m_AngleBorn = 45;
        /// <summary>
        /// Divides the animation duration, so 2 makes a toggle take half as long as 1.
        /// </summary>
        [SerializeField]
        private float m_Speed = 1;

        public Color m_UnActivatedColor = Color.black;
        public Color m_OffColor = Color.red;
        public Color m_OnColor = Color.green;

        //Event sur l'état: boolean envoyé à l'event
        public Eventbool m_EvtOnSwitch = null;
        public Eventbool m_EvtOnSwitchInvt = null;
        public UnityEvent m_EvtTriggerOn;
        public UnityEvent m_EvtTriggerOff;

        //Action Systeme
        public Action<bool> m_OnValueChanged = null;
        public Action<bool> m_OnActivationChanged = null;
        public Action m_OnOn = null;
        public Action m_OnOff = null;

        private ActionMgr m_ActMgr = new ActionMgr();

        private bool m_IsOn = false;

        public bool IsOn {
            get { return m_IsOn; }
        }
        
        [SerializeField]
        private bool m_IsActivated = true;
        public bool IsActivated {
            get { return m_IsActivated; }
        }

        /// <summary>
        /// Compute snaps the lever to its serialized state before any touch arrives. The touch
        /// subscription happens only here, so m_Tch must be assigned.
        /// </summary>
        private void Awake() {
            m_ActMgr.Start();
            Compute();
            m_Tch.m_TouchDown += Toggle;
        }

        private void Update() {
            m_ActMgr.Update();
        }

        #region STATE

        public void SetIsOn(bool _value) {
            if (SetIsOn_LL(_value)) {
                Compute();
            }
        }

        /// <summary>
        /// Commits and announces the state, returning true only when the lever is activated and the
        /// value really changes. Listeners fire in this order: m_OnValueChanged, m_EvtOnSwitch, the
        /// inverted event, the trigger on/off event, then m_OnOn or m_OnOff. Colour and rotation
        /// are left to the caller.
        /// </summary>
        private bool SetIsOn_LL(bool _value) {
            var blnRet = false;
            if (IsActivated) {
                if (_value != m_IsOn) {
                    blnRet = true;

                    m_IsOn = _value;
                    if (m_OnValueChanged != null) {
                        m_OnValueChanged(m_IsOn);
                    }

                    if (m_EvtOnSwitch != null) {
                        m_EvtOnSwitch.Invoke(m_IsOn);
                    }

                    if (m_EvtOnSwitchInvt != null) {
                        m_EvtOnSwitchInvt.Invoke(!m_IsOn);
                    }

                    if (m_IsOn && m_EvtTriggerOn != null) {
                        m_EvtTriggerOn.Invoke();
                    }

                    if (!m_IsOn && m_EvtTriggerOff != null) {
                        m_EvtTriggerOff.Invoke();
                    }
                    
                    if (m_IsOn && m_OnOn != null) {
                        m_OnOn.Invoke();
                    }

                    if (!m_IsOn && m_OnOff != null) {
                        m_OnOff.Invoke();
                    }
                }
            }

            return blnRet;
        }

        /// <summary>
        /// Clearing the manager cancels an in-flight toggle, including its pending state switch,
        /// before the visuals snap to the stored state.
        /// </summary>
        public void SetIsActivated(bool _value) {
            if (_value != m_IsActivated) {
                m_ActMgr.Clear();
                m_IsActivated = _value;
                Compute();
                if (m_OnActivationChanged != null) {
                    m_OnActivationChanged.Invoke(m_IsActivated);
                }
            }
        }

        #endregion

        #region VISUAL

        private void ComputeColor() {
            var t_col = m_UnActivatedColor;
            if (IsActivated) {
                if (m_IsOn) {
                    t_col = m_OnColor;
                }
                else {
                    t_col = m_OffColor;
                }
            }

            m_Levier.GetMat().color = t_col;
            if (m_Boule != null) {
                m_Boule.GetMat().color = t_col;
            }
        }

        /// <summary>
        /// The initial value is always replaced by one of the two branches.
        /// </summary>
        private void ComputeRot() {
            var rot = m_AngleBorn;
            if (m_IsOn) {
                rot = m_AngleBorn;
            }
            else {
                rot = -m_AngleBorn;
            }

            SetRot(rot);
        }

        /// <summary>
        /// Builds the up vector (0, 1, 0) rotated by _rot degrees about z, then looks along +z with
        /// it, which gives a pure z roll. For example, 45 gives an up vector of about (-0.707,
        /// 0.707, 0).
        /// </summary>
        private void SetRot(float _rot) {
            var localRot = _rot;

            var sin = Mathf.Sin(localRot * Mathf.Deg2Rad);
            var cos = Mathf.Cos(localRot * Mathf.Deg2Rad);
            var pt = new Vector3(-sin, cos, 0);

            m_RootLevier.transform.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1), pt);
        }

        /// <summary>
        /// Clearing first stops a running interpolation from overriding the snapped rotation on
        /// later frames.
        /// </summary>
        private void Compute() {
            m_ActMgr.Clear();
            ComputeColor();
            ComputeRot();
        }

        #endregion


        #region TOUCH

        /// <summary>
        /// Only the target is chosen here; the state actually changes when the queued series
        /// starts.
        /// </summary>
        public void Toggle() {
            if (m_IsActivated) {
                ComputeAct(!m_IsOn);
            }
        }

        /// <summary>
        /// A target equal to the committed state queues nothing. Otherwise any running series is
        /// replaced, so motion restarts from the lever's current angle.
        /// </summary>
        private void ComputeAct(bool _value) {
            if (_value != m_IsOn) {
                m_ActMgr.Clear();
                m_ActMgr.Add(ComputeAct_LL(_value));
            }
        }

        private ActionBase ComputeAct_LL(bool _value) {
            var actSer = new ActionSerie();
            // eulerAngles returns z in 0..360, so values above 180 are shifted to match the
            // ±m_AngleBorn range; 315 becomes -45.
            var start = m_RootLevier.transform.localRotation.eulerAngles.z;
            if (start > 180) {
                start -= 360;
            }
            var endPoint = _value ? m_AngleBorn : -m_AngleBorn;
            // 0.005 s per degree divided by m_Speed: going from -45 to 45 at speed 1 takes 90 ×
            // 0.005 = 0.45 s.
            var duration = Mathf.Abs(endPoint - start) * 0.005f / m_Speed;

            var SwitchVal = new ActionDelegate();
            SwitchVal.StartActionEvent += () => {
                SetIsOn_LL(_value);
                ComputeColor();
            };

            var ActInt = new ActionInterpolate(Ease.SineInOut,
                start, endPoint, duration);
            ActInt.m_UpdateValue += () => {
                SetRot(ActInt.GetValue());
            };

            // The switch runs before the interpolation, so listeners get the new value as the
            // motion begins, not when it ends.
            actSer.AddAction(SwitchVal);
            actSer.AddAction(ActInt);

            return actSer;
        }

        #endregion
    }
}
