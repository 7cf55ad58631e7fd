/*
 * Shows the goals button only when the current session has goals, updating on every session
 * change, and opens and fills the goals view on click.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Hub.SessionGuidelines.Goals.Scripts { 

    public class SessionGoalsViewController : MonoBehaviour {
        [Inject]
        private StatusManager status;

        [SerializeField]
        private SessionGoalBundleView sessionGoalsView;
        [SerializeField]
        private Button showGoalsButton;

        private bool hasGoalsList;
        private SessionGoals currentSessionGoals;

        private void Start()
        {
            showGoalsButton.onClick.AddListener(OnClick);
            // The button is only updated in Start when a session is already running; otherwise it
            // waits for the first session change.
            status.Status.onSessionChanged += UpdateSessionGoals;

            if (status.Status.InSession)
            {
                UpdateSessionGoals(status.Status.LaunchedSession);
            }
        }

        private void UpdateSessionGoals(ISessionInfo sessionInfo)
        {
            currentSessionGoals = sessionInfo.SessionGoals;
            // Null goals or an empty goals array hide the button.
            hasGoalsList = currentSessionGoals != null && currentSessionGoals.Goals.Length != 0;
            showGoalsButton.gameObject.SetActive(hasGoalsList);
        }

        private void OnClick()
        {
            // The view is made visible before it is filled with the current session's goals.
            sessionGoalsView.SetVisible(true);
            LoadSessionGoals();
        }

        private void LoadSessionGoals()
        {
            sessionGoalsView.AddGoalsToView(currentSessionGoals);
        }

        private void OnDestroy()
        {
            showGoalsButton.onClick.RemoveListener(OnClick);
            // Unsubscribed here because the status outlives this component.
            status.Status.onSessionChanged -= UpdateSessionGoals;
        }
    }
}
