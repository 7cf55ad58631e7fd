/*
 * A grinder that holds one valuable block at a time and lowers its value by one per step. The
 * ValuableSpot's compute event hands it a block, which is parented, placed beside the grinder's
 * root, and switches the texture to on. A tap grinds once, and a held touch grinds again every
 * m_TimeStep seconds. Each step announces the new number and spawns the explosion effect, and a
 * block that reaches zero is destroyed. Dragging the block, its destruction, or Reset detaches it
 * and restores the off texture.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Meuleuse
{
    public class Meuleuse : MonoBehaviour {
        private ActionMgr m_ActMgr = new ActionMgr();
        private bool m_ValuableRegistered = false;
        private ValuableBase m_CurrentInput = null;

        [SerializeField]
        private ValuableSpot m_VlbSpot = null;

        [SerializeField]
        private GameObject m_RootVlb = null;

        [SerializeField]
        private Touchable m_Tch = null;

        [SerializeField]
        private Touchable m_InputTch = null;

        [SerializeField]
        private float m_TimeStep = 0.5f;

        private float m_TimeStamp = 0;
        
        //Effect
        [SerializeField]
        private GameObject m_Explosion = null;

        [SerializeField]
        private Texture2D m_TexOn = null;
        [SerializeField]
        private Texture2D m_TexOff = null;
        [SerializeField]
        private Renderer m_Rnd = null;

        private void Awake() {
            m_ActMgr.Start();

            m_Tch.m_TouchDown += Meule;
            m_Tch.m_TouchOver += OnStayTouched;

            m_VlbSpot.m_OnCompute += AttachToValuable;

            m_Rnd.GetMat().mainTexture = m_TexOff;
        }

        private void Update() {
            m_ActMgr.Update();

            // Unity's overloaded null check also catches a block destroyed elsewhere, so the
            // grinder lets go of it on the next frame.
            if (m_ValuableRegistered && m_CurrentInput == null) {
                DetachValuableBase();
            }
        }

        private void Meule() {
            // Stamping the time on touch down makes the held-touch repeat wait a full m_TimeStep
            // after the tap.
            m_TimeStamp = Time.time;
            Meule_LL(m_CurrentInput);
        }

        private void Meule_LL(ValuableBase _input) {
            if (_input != null && _input.Value > 0) {
                // Each step lowers the value by exactly one, so 3 becomes 2 and the number 2 is
                // played.
                _input.SetValue((int) (_input.Value - 1), 1000);
                NbrSoundMgr.PlayNumber((int) _input.Value);

                // Destroy takes effect at the end of the frame, so the detach right after still
                // finds the object and unparents it.
                if (_input.Value <= 0) {
                    Destroy(_input.gameObject);
                    DetachValuableBase();
                }

                // The effect spawns on every step, including the one that destroys the block.
                if (m_Explosion != null) {
                    Instantiate(m_Explosion, m_RootVlb.transform.position, m_Explosion.transform.rotation);
                }
            }
        }

        /// <summary>
        /// A block offered while another is held is ignored.
        /// </summary>
        private void AttachToValuable(ValuableBase _v) {
            if (m_CurrentInput == null) {
                AttachToValuable_LL(_v);
                NbrSoundMgr.PlayNumber((int) _v.Value);

                m_Rnd.GetMat().mainTexture = m_TexOn;

                _v.transform.parent = transform;
            }
        }

        private void AttachToValuable_LL(ValuableBase _v) {
            if (m_CurrentInput == null) {
                m_ValuableRegistered = true;
                m_CurrentInput = _v;
                m_CurrentInput.transform.position = m_RootVlb.transform.position + new Vector3(0.5f, 0, 0);
                // The held block's Touchable replaces the serialized one, so starting a drag on
                // the block detaches it.
                m_InputTch = m_CurrentInput.gameObject.GetComponentRecu<Touchable>();
                if (m_InputTch != null) {
                    m_InputTch.m_DraggedStart += DetachValuableBase;
                }
            }
        }

        /// <summary>
        /// Unsubscribing before clearing the reference keeps a drag on this block from calling back
        /// once another block is held. The method also works when nothing is attached.
        /// </summary>
        private void DetachValuableBase() {
            if (m_InputTch != null) {
                m_InputTch.m_DraggedStart -= DetachValuableBase;
            }

            if (m_CurrentInput) {
                m_CurrentInput.transform.parent = null;
            }

            m_CurrentInput = null;
            m_InputTch = null;
            m_ValuableRegistered = false;
            m_Rnd.GetMat().mainTexture = m_TexOff;
        }


        private void OnStayTouched() {
            // Repeats at most once per m_TimeStep while touched: with 0.5, holding for 1.6 s after
            // a tap gives about three more steps.
            if (Time.time - m_TimeStamp > m_TimeStep) {
                Meule_LL(m_CurrentInput);
                m_TimeStamp = Time.time;
            }
        }

        public void Reset() {
            DetachValuableBase();
        }

        public ValuableBase GetValuable() {
            return m_CurrentInput;
        }
    }
}
