/*
 * Runs once at Start and shows or hides each button of the control panel named "Tools" according
 * to the availability flag of the matching entry in the settings.
 */
using TalreLin.School.Core.Menus.ControlPanel.View;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Menus.ControlPanel
{
	public class ControlPanelConfigurator : MonoBehaviour
	{
		/// <summary>
		/// May come from injection or from the inspector; if it is still null at Start, no
		/// configuration happens.
		/// </summary>
		[Inject(Optional = true), SerializeField]
		private ControlPanelSettings controlInputToolSettings;
		
		[SerializeField]
		private ControlPanelManager controlPanelManager;

		public void Start()
		{
			if (controlPanelManager && controlInputToolSettings != null)
			{
				Configure(controlInputToolSettings);
			}
		}

		private void Configure(ControlPanelSettings settings)
		{
			// Without a panel named "Tools" nothing is changed.
			var tools = controlPanelManager.GetControlPanel("Tools");
			if (tools == null)
			{
				return;
			}

			foreach (var info in settings.InputToolsInfo)
			{
				// An entry whose tool name has no matching item is skipped by the null-conditional
				// call.
				var button = tools.GetItem(info.ToolName);
				button?.gameObject.SetActive(info.ToolAvailable);
			}
		}
	}
}
