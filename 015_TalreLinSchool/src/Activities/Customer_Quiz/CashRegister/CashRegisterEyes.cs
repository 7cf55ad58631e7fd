/*
 * Switches among three eye sprites (open, closed and looking left) to animate the register's eyes.
 * Other code sets State. While syncState is on, Update notices a change from stateOld, runs the
 * matching routine and records the new state. Close and blink run as coroutines, each stopping
 * earlier ones, and blinks return state to Open or to the state before the blink. With syncState
 * off, state is only tracked and nothing is applied.
 */
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class CashRegisterEyes : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer eyes, eyesClosed, eyesLeft;
        [SerializeField]
        bool syncState = true;
        [SerializeField]
        CashRegisterEyesState state;

        /// <summary>
        /// Starting at LookLeft means any other serialized state is applied on the first Update.
        /// </summary>
        CashRegisterEyesState stateOld = CashRegisterEyesState.LookLeft;
        public float blinkDuration = 0.2f;
        public float blinkBetweenDuration = 0.3f;
        public int blinkTimes = 1;

        public CashRegisterEyesState State { get { return state; } set { state = value; } }

        public void Start()
        {
            // Only the closed sprite is hidden here; the others keep their scene setup.
            eyesClosed.enabled = false;
        }

        public void Update()
        {
            if (syncState)
            {
                if (state != stateOld)
                {
                    UpdateState();
                }
            }
            else
            {
                // Keeping stateOld in step while unsynced stops a state set in the meantime from
                // being applied when syncing is turned back on.
                stateOld = state;
            }
        }

        void UpdateState()
        {
            switch (state)
            {
                case CashRegisterEyesState.Blinking: BlinkMultiple(blinkTimes); break;
                case CashRegisterEyesState.Closed: Close(); break;
                case CashRegisterEyesState.Open: Open(); break;
                case CashRegisterEyesState.LookLeft: Left(); break;
            }

            // Recorded after the routine, so later writes to state by the coroutines count as a
            // new change for the next Update.
            stateOld = state;
        }

        public void Left()
        {
            eyes.enabled = false;
            eyesClosed.enabled = false;
            eyesLeft.enabled = true;
        }

        public void Open()
        {
            eyes.enabled = true;
            eyesClosed.enabled = false;
            eyesLeft.enabled = false;
        }

        public void Close()
        {
            Close(0);
        }

        public void Close(float duration)
        {
            state = CashRegisterEyesState.Closed;

            StopAllCoroutines();
            StartCoroutine( CloseAnimation(duration) );
        }

        public void BlinkMultiple(int times)
        {
            StopAllCoroutines();
            StartCoroutine(BlinkMultipleAnimation(times));

            state = CashRegisterEyesState.Blinking;
        }

        void Blink()
        {
            Blink(blinkDuration);
        }

        void Blink(float duration)
        {
            state = CashRegisterEyesState.Blinking;

            StopAllCoroutines();
            StartCoroutine( BlinkAnimation(duration) );
        }

        IEnumerator CloseAnimation(float duration)
        {
            eyesLeft.enabled = false;
            eyes.enabled = false;
            eyesClosed.enabled = true;

            // A zero duration leaves the eyes closed. A positive duration reopens them afterwards
            // without changing state.
            if (duration > 0)
            {
                yield return new WaitForSeconds(duration);

                eyes.enabled = true;
                eyesClosed.enabled = false;
            }
        }

        IEnumerator BlinkMultipleAnimation(int times)
        {
            // When started from UpdateState, stateOld still holds the state from before Blinking,
            // so that state is restored at the end.
            var previousState = this.stateOld;

            for (var i = 0; i < times;)
            {
                yield return StartCoroutine(BlinkAnimation(blinkDuration));
                // Pauses only between blinks: times 3 gives blink, pause, blink, pause, blink.
                if (++i < times)  { yield return new WaitForSeconds(blinkBetweenDuration); }
            }

            // Restoring the earlier state lets a synced Update reapply it, for example Open after
            // Open to Blinking.
            state = previousState;
        }

        IEnumerator BlinkAnimation()
        {
            yield return StartCoroutine(BlinkAnimation(blinkDuration));
        }
        
        IEnumerator BlinkAnimation(float duration)
        {
            eyesLeft.enabled = false;
            eyes.enabled = false;
            eyesClosed.enabled = true;

            yield return new WaitForSeconds(duration);

            eyes.enabled = true;
            eyesClosed.enabled = false;
            eyesLeft.enabled = false;
            // Setting Open lets a synced Update apply Open; Open does not stop coroutines, so a
            // running multi-blink continues.
            state = CashRegisterEyesState.Open;
        }
    }
}
