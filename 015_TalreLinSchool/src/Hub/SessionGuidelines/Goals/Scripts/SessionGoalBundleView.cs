/*
 * Fills a panel with a session's goals: it sets the title and adds one text object per goal under
 * the content transform, after clearing the previous entries.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Hub.SessionGuidelines.Goals.Scripts { 
    public class SessionGoalBundleView : View {
        [Inject]
        private IInstantiator instantiator;
        [SerializeField]
        private Text goalsTitle;
        [SerializeField]
		private Transform content;
		[SerializeField]
		private Text readableTextPrefab;

        public void AddGoalsToView(SessionGoals sessionGoals)
        {
            CleanContent();
            goalsTitle.text = sessionGoals.Title;
            foreach (var goal in sessionGoals.Goals) {
                var view = instantiator.InstantiatePrefabForComponent<Text>(readableTextPrefab, content);
                view.text = goal;
            }
        }

        private void CleanContent()
        {
           
            // This removes every active Text found in content's hierarchy, including nested ones
            // and one on content itself.
            var texts = content.GetComponentsInChildren<Text>(); 
            foreach (var text in texts)
            {
                Destroy(text.gameObject);
            }
        }
    }
}
