/*
 * Toggles between two child objects, showing only the current one and raising StateChange with its
 * name on every SetState, including the initial "Pause" set in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    public class TwoStateButton : MonoBehaviour
    {
        #region critical vars
        [SerializeField] private Button button;
        [SerializeField] private Transform state1;
        [SerializeField] private Transform state2;
        [SerializeField] private Transform currentState;
        #endregion

        public System.Action<string> StateChange;
        // Start is called before the first frame update
        void Start()
        {
            button.onClick.AddListener(OnClicked);
            SetState("Pause");           
        }

        #region public methods
        public string GetState()
        {
            return currentState.name;
        }
        public void SetState(string state)
        {
            // Only an exact match with state1's name selects it; any other string, even a misspelt
            // one, selects state2.
            currentState = state == state1.name ? state1 : state2;
            state1.gameObject.SetActive(state1 == currentState);
            state2.gameObject.SetActive(state2 == currentState);
            if (StateChange != null) { StateChange(currentState.name); }
        }
        #endregion

        #region private methods
        private void OnClicked()
        {
            // Flips to the other state; SetState then shows it and notifies listeners.
            currentState = currentState == state1 ? state2 : state1;
            SetState(currentState.name);
        }
        #endregion
    }
}
