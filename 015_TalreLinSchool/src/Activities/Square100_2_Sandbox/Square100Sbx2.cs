/*
 * Sets up a sandbox with number pipes and one or more NumBox100 boxes. The pipe list comes from
 * the config flags. With several boxes, copies of the scene box are made, spread across the
 * viewport, put in smart mode and linked in order with SetNextBox, and the camera widens to fit
 * them.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Centinette;
using Zenject;
using TalreLin.School.Core.Tools.NumBox;

namespace TalreLin.School.Activities.Square100_2_Sandbox
{
    public class Square100Sbx2 : ActivitySandboxController<Square200SandboxConfig>
	{
		[UnityEngine.SerializeField]
		private MultiPipeBase m_MPipe;

		[UnityEngine.SerializeField]
		private NumBox100 m_Centinette;

		[Inject]
		IInstantiator instantiator;
		NumBox100[] m_ACentinette;

		[UnityEngine.SerializeField]
		private CompteurMultiBox m_CompteurMultiBox;

		public override void ComputeConfig(Square200SandboxConfig config)
		{
            base.ComputeConfig(config);

            List<string> lBox = new List<string>();

			if (config.Pipe)
				lBox.Add("Pipe_Nums");
			if (config.Pipe1)
				lBox.Add("Pipe_Nums1");
			if (config.Pipe10)
				lBox.Add("Pipe_Nums10");

			MultiPipeBase.ConfigureMPipe(m_MPipe, lBox);
			m_MPipe.SetMaxValue(config.MaxValue);

			if (m_MPipe != null)
			{
				foreach (PipeVlb pipe in m_MPipe.PipeList)
				{
					pipe.CanDecomposeTenth = false;
				}
			}

			// The multi-box counter is moved to x = 100 when there is a single box or when the
			// counter is to be hidden.
			if (config.NbCentaurette == 1 || config.HideCounter)
			{
				m_CompteurMultiBox.transform.position = new UnityEngine.Vector3(100, 0, 0);
			}

			if (config.NbCentaurette == 1)
			{
				m_Centinette.SetSmartMode(config.StartSmart);

				if (config.HideSmartSwitch)
				{
					m_Centinette.HideSmartModeSwitch();
				}
			}
			else
			{
				// Several boxes always use smart mode with the switch hidden, and these values are
				// written back into the config object.
				config.HideSmartSwitch = true;
				config.StartSmart = true;


				// The camera grows by 6 for each extra box: 2 boxes give 16, and 3 boxes give 22.
				UnityEngine.Camera.main.orthographicSize = 10 + 6 * (config.NbCentaurette - 1);
				m_ACentinette = new NumBox100[config.NbCentaurette];
				// Slot 0 is the box already in the scene; only the copies are added to
				// m_CompteurMultiBox.
				m_ACentinette[0] = m_Centinette.GetComponent<NumBox100>();
                for (int i = 1; i < config.NbCentaurette; ++i)
                {
					UnityEngine.GameObject go = instantiator.InstantiatePrefab(m_Centinette.gameObject);
					m_ACentinette[i] = go.GetComponent<NumBox100>();
					m_CompteurMultiBox.AddNumbox(m_ACentinette[i]);
				}

                for (int i = 0; i < config.NbCentaurette; ++i)
                {
					var GUIA = m_ACentinette[i].gameObject.GetComponent<GUIAnchor>();
					// Spreads the boxes from 0.25 to 0.70 of the viewport width; for example, 3
					// boxes sit at 0.25, 0.475 and 0.70.
					GUIA.m_ViewportPosition.x = 0.25f + 0.45f * i / (config.NbCentaurette - 1);
					GUIA.m_ViewportPosition.y = 0.04f;
					m_ACentinette[i].SetSmartMode(true);
					m_ACentinette[i].HideSmartModeSwitch();
					m_ACentinette[i].transform.GetComponentInChildren<CompteurBox>().gameObject.SetActive(false);
                }

                // Links each box to the next one; the last box gets no next box.
                for (int i = 0; i < config.NbCentaurette - 1; i++)
                {
					m_ACentinette[i].SetNextBox(m_ACentinette[i+1]);
                }
			}
		}

		protected override void UpdateInternal()
		{
			base.UpdateInternal();
		}

	}
}
