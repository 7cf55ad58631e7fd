/*
 * After the base sandbox setup, configures the control panel's input controller to accept values
 * up to 9999 and to start in the pipe style.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Menus.ControlPanel;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.PlaceValueBuilder_Sandbox
{
	public class PlaceValueBuilder_Sandbox : ActivitySandboxController<PlaceValueBuilderSandboxConfig>
	{
		[Inject]
		[UsedImplicitly]
		private ControlPanelManager controlPanel;

		public override void ComputeConfig(PlaceValueBuilderSandboxConfig config)
		{
			base.ComputeConfig(config);
			// The control panel must carry a ControlPanelInputController, because the result is
			// used without a check.
			ControlPanelInputController component = controlPanel.GetComponent<ControlPanelInputController>();
			component.SetMaxValue(9999);
			component.SetInputToolStartStyle(ControlPanelInputPipeController.Style.Pipe);
		}
	}
}
