/*
 * Runs an addition tool in which a first number (down) snaps onto a slider (m_Rglt) and a second
 * number (up) is stacked on top of it. As the slider moves, units pass from up to down until up is
 * empty. Numbers dropped on m_NumSpot attach as down, and those dropped on m_Detector attach as
 * up. Slider events report new numbers and value changes, and drag-start handlers on each number's
 * Touchable detach the pair. Down, up, the start value and the full value together form the shared
 * state. Update resets the tool once both numbers are gone after a session has started.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Additionneur
{
    using Nums = TalreLin.School.Core.Tools.Nums.Scripts.Nums;
    public class Additionneur : MonoBehaviour
    {
        [SerializeField] private Mesurer.Mesurer m_Msr;
        [SerializeField] private RegletteNums m_Rglt;
        [SerializeField] private NumsSpot m_NumSpot;
        [SerializeField] private GameObject m_RootValue;
        [SerializeField]  private NumsSpot m_Detector;
        [SerializeField] private GameObject m_FlecheDown, m_FlecheUp;
        [SerializeField] private GameObject m_Hallo;

        /// <summary>
        /// Both are null when nothing is attached. Up is non-null only while down is attached.
        /// </summary>
        public Nums m_VlbDown, m_VlbUp;
        private Touchable m_TchUp, m_TchDown;
        /// <summary>
        /// m_StartValue is down's value when the current step began. m_FullValue is down plus up,
        /// the expected result.
        /// </summary>
        private int m_StartValue;
        /// <summary>
        /// This is set when down has crossed a multiple of ten during the transfer. It makes
        /// DetachDown apply the full result and destroy up.
        /// </summary>
        private bool m_ResetNDown;
        private int m_FullValue;
        [SerializeField]
        private SpriteSheet m_Laser;
        /// <summary>
        /// Set on the first attach of a session, so Update resets the tool only once after
        /// everything is removed.
        /// </summary>
        private bool m_NeedReset;
        [SerializeField] private AudioClip m_LaserClip;
        private AudioSource m_LaserSoundFx;
        private ActionMgr m_ActMgr = new ActionMgr();

        private void Awake()
        {
            m_ActMgr.Start();
            m_NumSpot.m_OnCompute += AttachNum;
            m_Detector.m_OnCompute += AttachNumUp;

            // The measuring rule starts at 10 units and only grows from there.
            m_Msr.SetSize(10);

            m_Rglt.m_OnNewUp += NewUp;
            m_Rglt.m_OnNewDown += NewDown;

            m_Rglt.m_OnUpChange += NumUpUpdated;
            m_Rglt.m_OnDownChange += NumDownUpdated;

            m_Laser.PlayAnim(0.015f, true, 0, 1, 2, 3, 4, 5, 6);
        }


        private void NumUpUpdated(Nums _n)
        {

            // Once up is empty, both numbers may be detached again. While it still holds units,
            // touch is disabled.
            if (_n.IntValue == 0)
            {
                SetDetachable(true);
                return;
            }

            SetDetachable(false);
            var tb = new System.Collections.Generic.List<int>();
            // Up is redrawn as single units, so 3 is displayed as [1,1,1].
            for (int i = 0; i < _n.IntValue; i++)
            {
                tb.Add(1);
            }

            _n.ForceReprensentation(tb.ToArray());
            _n.ShowSign(false);
        }

        private void NumDownUpdated(Nums _n)
        {
            float div = m_FullValue;
            // nbr is derived from m_FullValue by AppUtils.NbrV.
            int nbr = AppUtils.NbrV(ref div, 10);
            // This fires only on the step where down first reaches 10*nbr from below its start
            // value. For example, with nbr 1, start 7 and full 12, down is redrawn as [10,2] and
            // up is cleared.
            if (m_StartValue < 10 * nbr && _n.IntValue >= 10 * nbr)
            {
                int rest = m_VlbUp.IntValue + m_VlbDown.IntValue - 10 * nbr;
                var t = new System.Collections.Generic.List<int>();
                for (int i = 0; i < nbr; i++)
                {
                    t.Add(10);
                }

                if (rest != 0)
                {
                    t.Add(rest);
                }

                _n.ForceReprensentation(t.ToArray());

                m_VlbUp.Clear();
                m_ResetNDown = true;
            }
            else
            {
                m_ResetNDown = false;
            }
        }

        private void NewUp(Nums _n)
        {
            NewNum_LL(_n, ref m_VlbUp, out m_TchUp, DetachUp);
        }

        private void NewDown(Nums _n)
        {
            NewNum_LL(_n, ref m_VlbDown, out m_TchDown, DetachDown);
        }

        /// <summary>
        /// The number is recorded and its drag-start handler is hooked. _tch is kept so the handler
        /// can be removed later.
        /// </summary>
        private void NewNum_LL(Nums _source, ref Nums _n, out Touchable _tch, System.Action _DragStart)
        {
            _n = _source;
            var tch = _n.gameObject.GetComponentRecu<Touchable>();
            if (tch != null)
            {
                tch.m_DraggedStart += _DragStart;
            }

            _tch = tch;
        }

        private void Detach_LL(ref Nums _n, ref Touchable _tch, params System.Action[] _drag)
        {
            if (_n != null)
            {
                // The number is only unparented, not destroyed, so a dragged number stays in the
                // scene.
                _n.transform.parent = null;
            }

            _n = null;
            if (_tch != null)
            {
                for (int i = 0; i < _drag.Length; i++)
                {
                    _tch.m_DraggedStart -= _drag[i];
                }
            }
            _tch = null;
        }

        private void DetachUp()
        {
            m_Rglt.DetachNumUp();

            var d = m_VlbDown;

            // Down's handler is removed before AttachNumDown_LL adds it again, so DetachDown ends
            // up subscribed exactly once. Down then becomes the new base for the next addition.
            Detach_LL(ref m_VlbDown, ref m_TchDown, DetachDown);
            AttachNumDown_LL(d);

            Detach_LL(ref m_VlbUp, ref m_TchUp, DetachUp);
        }

        private void DetachDown()
        {

            if (m_VlbDown != null)
            {
                SoundMgr.PlaySoundOnCam("Sounds/chtonk2");
            }

            m_Rglt.Detach();
            // The drag bounds are collapsed to zero so the detached slider cannot be moved.
            m_Rglt.m_Dgbl.m_BornMin = m_Rglt.m_Dgbl.m_BornMax = UnityEngine.Vector3.zero;
            m_Rglt.transform.localPosition = UnityEngine.Vector3.zero;

            m_Detector.gameObject.SetActive(false);
            m_Hallo.SetActive(false);


            // When down has crossed a ten, the pending result is committed to down and the
            // leftover up object is destroyed.
            if (m_ResetNDown)
            {
                if (m_VlbDown != null)
                {
                    m_VlbDown.SetValue(m_FullValue);
                }

                if (m_VlbUp != null)
                {
                    Destroy(m_VlbUp.gameObject);
                }
            }

            Detach_LL(ref m_VlbUp, ref m_TchUp, DetachUp);
            Detach_LL(ref m_VlbDown, ref m_TchDown, DetachDown);

            m_StartValue = 0;
            m_FlecheDown.SetActive(false);
            m_FlecheUp.SetActive(false);

            if (m_LaserSoundFx != null)
            {
                GameObject.Destroy(m_LaserSoundFx.gameObject);
            }
            m_Laser.m_Rnd.gameObject.SetActive(false);
        }

        private void AttachNum(Nums _vlb)
        {
            // A new number is accepted only when the tool is empty. Drops during an addition are
            // ignored.
            if (m_VlbDown == null && m_VlbUp == null)
            {
                m_NeedReset = true;
                m_Laser.m_Rnd.gameObject.SetActive(true);
                if (m_LaserSoundFx == null)
                {
                    m_LaserSoundFx = SoundMgr.PlaySoundOnCam(m_LaserClip, 0.25f, true);
                }

                AttachNumDown(_vlb);
                m_Detector.gameObject.SetActive(true);
                m_Hallo.SetActive(true);
            }
        }

        private void AttachNumUp(Nums _vlb)
        {
            NewUp(_vlb);
            m_VlbUp.transform.parent = m_RootValue.transform;
            // Up sits directly on top of down, so its base height equals down's value.
            m_VlbUp.transform.localPosition = new UnityEngine.Vector3(0, m_VlbDown.Value, 0);

            m_Rglt.AttachNumUp(m_VlbUp);
            // The slider can travel only between down's top and down plus up, so at most up's
            // units can be moved.
            m_Rglt.m_Dgbl.m_BornMax = new UnityEngine.Vector3(0f, m_VlbDown.Value + m_VlbUp.Value, 0f);
            m_Rglt.m_Dgbl.m_BornMin = new UnityEngine.Vector3(0f, m_VlbDown.Value, 0f);
            m_Detector.gameObject.SetActive(false);
            m_Hallo.SetActive(false);

            UpdateMesurer();
            m_Msr.Display(m_VlbDown.IntValue, true);
            m_StartValue = m_VlbDown.IntValue;
            // For example, down 7 and up 5 give a start value of 7 and a full value of 12.
            m_FullValue = m_StartValue + m_VlbUp.IntValue;

            var t = new System.Collections.Generic.List<int>();
            for (int i = 0; i < _vlb.IntValue; i++)
            {
                t.Add(1);
            }

            _vlb.ForceReprensentation(t.ToArray());
            _vlb.ShowSign(false);
            SetDetachable(false);
        }

        private void AttachNumDown_LL(Nums _vlb)
        {
            NewDown(_vlb);
            m_VlbDown.transform.parent = m_RootValue.transform;
            m_VlbDown.transform.localPosition = UnityEngine.Vector3.zero;

            m_Rglt.AttachNums(m_VlbDown);
            m_Rglt.transform.localPosition = new UnityEngine.Vector3(0f, m_VlbDown.Value, 0f);

            // The slider may be dragged from down's top up to a fixed ceiling of 1000.
            m_Rglt.m_Dgbl.m_Born = new UnityEngine.Vector3(0f, 1f, 0f);
            m_Rglt.m_Dgbl.m_BornMin = new UnityEngine.Vector3(0f, m_VlbDown.Value, 0f); ;
            m_Rglt.m_Dgbl.m_BornMax = new UnityEngine.Vector3(0f, 1000, 0f);

            m_StartValue = _vlb.IntValue;
            // The halo marks the drop point for the second number, at the top of down.
            m_Hallo.transform.localPosition = new UnityEngine.Vector3(0f, m_StartValue, 0f);
        }
        private void AttachNumDown(Nums _vlb)
        {
            AttachNumDown_LL(_vlb);

            SetDetachable(true);

            m_ResetNDown = false;

            m_Msr.DisplayAll(false);
            UpdateMesurer();

            m_Msr.Display(m_VlbDown.IntValue, true);

        }

        /// <summary>
        /// The detector, arrows and reset are checked every frame, not on each event.
        /// </summary>
        private void Update()
        {
            m_ActMgr.Update();

            UpdateDetector();

            if (m_VlbDown == null && m_VlbUp == null && m_NeedReset)
            {
                m_NeedReset = false;
                this.Reset();
            }
        }

        private void UpdateDetector()
        {
            if (m_VlbDown != null && m_VlbUp != null)
            {
                // When up becomes empty, the drop target reappears at the top of down, ready for
                // another number.
                if (m_VlbUp.Value == 0 && m_Detector.gameObject.activeInHierarchy == false)
                {
                    m_Hallo.SetActive(true);
                    m_Detector.gameObject.SetActive(true);
                    m_Hallo.transform.localPosition = new UnityEngine.Vector3(0f, m_VlbDown.Value, 0f);
                }


                if (m_Detector.gameObject.activeInHierarchy && m_VlbUp.Value > 0)
                {
                    m_Hallo.SetActive(false);
                    m_Detector.gameObject.SetActive(false);
                }

                if (m_FlecheUp.activeInHierarchy == false && m_VlbUp.Value > 0)
                {
                    m_FlecheUp.SetActive(true);
                }

                if (m_FlecheUp.activeInHierarchy && m_VlbUp.Value == 0)
                {
                    m_FlecheUp.SetActive(false);
                }

                // The down arrow is shown while down has grown beyond its start value and hidden
                // once it returns to that value.
                if (m_FlecheDown.activeInHierarchy == false && m_VlbDown.IntValue > m_StartValue)
                {
                    m_FlecheDown.SetActive(true);
                }

                if (m_FlecheDown.activeInHierarchy && m_VlbDown.IntValue == m_StartValue)
                {
                    m_FlecheDown.SetActive(false);
                }
            }
        }

        private void UpdateMesurer()
        {
            var sz = SizeNums();
            // The measuring rule only grows, to the sum of both numbers. It is shrunk back to 10
            // only in Reset.
            if (m_Msr.Size < sz)
            {
                m_Msr.SetSize(sz);
            }
        }

        private int SizeNums()
        {
            return 0 + (m_VlbDown != null ? m_VlbDown.IntValue : 0) + (m_VlbUp != null ? m_VlbUp.IntValue : 0);
        }

        public void Reset()
        {
            if (m_VlbUp != null)
            {
                // Destroy takes effect at the end of the frame, so DetachDown can still use these
                // references.
                Destroy(m_VlbUp.gameObject);
            }

            if (m_VlbDown != null)
            {
                Destroy(m_VlbDown.gameObject);
            }

            DetachDown();
            m_Msr.DisplayAll(false);
            m_Msr.SetSize(10);
            m_VlbUp = null;
            m_VlbDown = null;
        }

        private void SetDetachable(bool _value)
        {
            SetDetachable_LL(m_VlbDown, _value);
            SetDetachable_LL(m_VlbUp, _value);
        }

        private void SetDetachable_LL(Nums _n, bool _dtch)
        {
            if (_n != null)
            {
                var t = "Default";
                if (_dtch == false)
                {
                    t = "IgnoreTouch";
                }
                // The "IgnoreTouch" layer is used to block touch on the number, and the "Default"
                // layer allows it again.
                _n.m_Tch.gameObject.layer = LayerMask.NameToLayer(t);
            }
        }
    }
}
