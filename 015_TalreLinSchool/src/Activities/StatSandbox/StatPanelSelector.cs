/*
 * Switches the statistics screen between the title panel and the main panel by turning the home
 * button, panels, navigation children and title on or off. Start opens the title panel. Entering
 * the main panel also starts the view selector's coroutine to reset all views.
 */
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.StatSandbox
{
	public class StatPanelSelector : MonoBehaviour 
	{
		[SerializeField]
		private GameObject homeButton;

		[SerializeField]
		private GameObject mainPanel;

		[SerializeField]
		private GameObject titlePanel;

		[SerializeField]
		private GameObject navigation;

		[SerializeField]
		private GameObject bin;

		[SerializeField]
		private GameObject title;

		[SerializeField]
		private StatViewSelector selector;

		private void Start()
		{
			ToTitlePanel ();
		}

		public void ToTitlePanel()
		{
			homeButton.SetActive (true);
			mainPanel.SetActive (false);
			titlePanel.SetActive (true);

			// Iterating a Transform visits only its direct children, so grandchildren keep their
			// own active state.
			foreach(Transform go in navigation.transform)
			{
				go.gameObject.SetActive (false);
			}
			// The bin is turned on for the title panel, and ToMainPanel leaves it as it is.
			bin.SetActive (true);
			title.SetActive (true);
		}

		public void ToMainPanel ()
		{
			homeButton.SetActive (false);
			mainPanel.SetActive (true);
			titlePanel.SetActive (false);

			foreach(Transform go in navigation.transform)
			{
				go.gameObject.SetActive (true);
			}
			title.SetActive (false);

			// The coroutine runs on this component, so it stops if this GameObject is deactivated
			// or destroyed.
			StartCoroutine (selector.ResetAllViewsCoroutine ());
		}
	}
}
