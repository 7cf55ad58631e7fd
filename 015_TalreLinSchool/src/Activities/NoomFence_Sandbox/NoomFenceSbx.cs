/*
 * Applies a fence sandbox config after the base controller has handled it. The expression canvas
 * is hidden when requested, and the switcher moves to dots when the config names them. The laser
 * and representation toggles are shown or hidden through their parent objects, and the number base
 * is passed to the fence creator.
 */
using UnityEngine;

using TalreLin.School.Core.Tools.Nums.NoomFence.Scripts;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.NoomFence_Sandbox
{
	public class NoomFenceSbx : ActivitySandboxController<NoomFenceSandboxConfig>
	{
		#region Attributes
		[SerializeField] private NoomFenceCreator noomFenceCreator;
		[SerializeField] private ToggleSliderSnap operationSwitcher;
		[SerializeField] private ToggleSliderSnap representationSwitcher;
		[SerializeField] private Canvas expressionCanvas;
		#endregion

		#region Class own
		public override void ComputeConfig(NoomFenceSandboxConfig config)
		{
			base.ComputeConfig(config);

			if (!config.ExpressionVisible)
			{
				expressionCanvas.gameObject.SetActive(false);
			}

			// The match ignores case. Any other value leaves the representation switcher as it
			// was.
			if (config.DefaultRepresentation.ToLower() == "dots")
			{
				representationSwitcher.IsOn = true;
			}

			operationSwitcher.transform.parent.gameObject.SetActive(config.LaserAvailable);
			representationSwitcher.transform.parent.gameObject.SetActive(config.RepresentationSwitching);

			noomFenceCreator.NumberBase = config.Base;
		}
		#endregion
	}
}
