/*
 * Drives a robot character's animator from a single state and reports button taps through
 * onTouched.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.SoundBlitzThousand_Quiz
{
    public class Robot : MonoBehaviour
    {
        [Header("Dependencies")]
        [Tooltip("Animator with bool parameters: Idle, Talk, Wrong, Happy")]
        [SerializeField] private Animator animator;

        [SerializeField] private Button button;

        [Header("Parameters")]
        [SerializeField] private RobotState state;
        private RobotState oldState;
        /// <summary>
        /// The setter turns on the animator bool named after the new state and turns off the bools
        /// for every other state. Recording oldState lets Update notice direct field edits.
        /// </summary>
        public RobotState State
        {
            get => state;
            set
            {
                state = value;
                oldState = state;
                foreach (var enumValue in Enum.GetValues(typeof(RobotState)))
                {
                    animator.SetBool(Enum.GetName(typeof(RobotState), enumValue), (RobotState)enumValue == state);
                }
            }
        }
        public enum RobotState
        {
            Idle,
            Talk,
            Wrong,
            Happy,
        }

        public Action onTouched;

        // Start is called before the first frame update
        public void Start()
        {
            // Reapplies the serialized starting state so the animator matches it from the first
            // frame.
            State = state;
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            onTouched?.Invoke();
        }

        // Update is called once per frame
        public void Update()
        {
            // Catches changes made to the field directly, for example in the inspector, and pushes
            // them to the animator.
            if (oldState != state)
            {
                State = state;
            }
        }
    }
}
