using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    /// <summary>
    /// Repeats a scale pulse, out to amplitude then back, while pulsing stays true.
    /// </summary>
    public class TransformPulsion : MonoBehaviour
    {
        ActionMgr actionManager = new ActionMgr();
        Vector3 originalScale;
        bool pulsing = false;

        public float amplitude = 1.5f;
        public float pulseDuration = 1f;

        [SerializeField]
        bool startPulsing;
        [UnityEngine.Serialization.FormerlySerializedAs("equationOut")]
        public Ease easeOut;
        [UnityEngine.Serialization.FormerlySerializedAs("equationIn")]
        public Ease easeIn;

        void Start()
        {
            Reset();
            if (startPulsing)
            {
                Pulse(true);
            }
        }

        void OnEnable()
        {
            Reset();
            if (pulsing)
                Pulse(true);
        }

        /// <summary>
        /// Stores the current scale as the base, after putting back the base that a pulse cut off
        /// by a disable left enlarged.
        /// </summary>
        void Reset()
        {
            if (actionManager.GetNbAction() > 0)
                transform.localScale = originalScale;
            actionManager.Clear();
            originalScale = transform.localScale;
        }

        void Update()
        {
            actionManager.Update();
        }

        /// <summary>
        /// Only starts a new chain when none is running; setting false lets the running pulse
        /// finish and stops it from repeating.
        /// </summary>
        public void Pulse(bool pulsing)
        {
            if (actionManager.GetNbAction() == 0)
            {
                actionManager.Add(PulseActions());
            }
            this.pulsing = pulsing;
        }

        ActionSerie PulseActions()
        {
            var ActS = new ActionSerie();

            var pulseOut = new ActionInterpolate(easeOut, 1, amplitude, pulseDuration / 2);
            pulseOut.m_UpdateValue += delegate
            {
                transform.localScale = originalScale * pulseOut.GetValue();
            };

            var pulseIn = new ActionInterpolate(easeIn, amplitude, 1, pulseDuration / 2);
            pulseIn.m_UpdateValue += delegate
            {
                transform.localScale = originalScale * pulseIn.GetValue();
            };

            // Each cycle ends by queueing the next one, so turning pulsing off stops it after the
            // current cycle; a stopped chain leaves the manager with this update, so a later Pulse
            // starts a new one.
            var repeatAction = new ActionDelegate
            {
                StartActionEvent = () => {
                    if (pulsing)
                        actionManager.Add(PulseActions());
                    else
                        actionManager.Remove(ActS);
                }
            };


            ActS.AddAction(pulseOut);
            ActS.AddAction(pulseIn);
            ActS.AddAction(repeatAction);
            return ActS;
        }
    }
}
