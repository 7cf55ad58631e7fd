/*
 * Builds the sandbox layout from a MegaSandboxConfig. ComputeConfig fills five multi-pipe groups
 * with pipes named by the config flags, hides the groups left empty and adds coin pipes
 * instantiated from the pipe and valuable banks. It then applies the value limits, spreads the
 * visible groups evenly across the screen and shrinks them when their combined width exceeds their
 * share of the camera. The first Update redoes the shrink over the groups active in the hierarchy
 * at that point, and UpdateInternal keeps the capsule poppers pulsing. SetNumBoxMax,
 * AddPipeListenerToNums and GetPipeNumPosition expose the box limit and the Nums group to other
 * code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//Zenject
using Zenject;

using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Capsule;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Valuables.Scripts;

using TalreLin.School.Core.Configs;

namespace TalreLin.School.Activities.Mega_Sandbox
{
	public class MegaSbx : ActivitySandboxController<MegaSandboxConfig>
	{
		[SerializeField]
		MultiPipeBase m_MPipeNbr;

		[SerializeField]
		MultiPipeBase m_MPipeNums;

		[SerializeField]
		MultiPipeBase m_MPipeNumsModel;

		[SerializeField]
		MultiPipeBase m_MPipeDivers;

		[SerializeField]
		MultiPipeBase m_MPipeCollections;

		/// <summary>
		/// Gap in world units between neighbouring groups when measuring their total width.
		/// </summary>
		[SerializeField]
		float minPipeSpacing = 0.5f;

		[SerializeField]
		CapsulePoper m_SglCaps;
		[SerializeField]
		CapsulePoper m_DlbCaps;
		[SerializeField]
		CapsulePoper m_SglCaps0;
		[SerializeField]
		CapsulePoper m_DlbCaps0;

		[SerializeField]
		GameObject m_NumX;

		[Inject]
		ValueableBk m_VlbBk;

		[Inject]
		PipeVlbBk m_PipeBk;

		/// <summary>
		/// Box limit taken from config.BoxLimit; it stays -1 until ComputeConfig runs.
		/// </summary>
		int m_MaxValue = -1;

		bool firstUpdate = true;

		protected override void Update()
		{
			base.Update();
			// Runs once, after base.Update, and re-measures the groups active in the hierarchy at
			// that moment; positions are not recomputed.
			if (firstUpdate)
			{
				List<MultiPipeBase> lMP = new List<MultiPipeBase>();
				if (m_MPipeNbr.gameObject.activeInHierarchy) { lMP.Add(m_MPipeNbr); }
				if (m_MPipeNums.gameObject.activeInHierarchy) { lMP.Add(m_MPipeNums); }
				if (m_MPipeNumsModel.gameObject.activeInHierarchy) { lMP.Add(m_MPipeNumsModel); }
				if (m_MPipeDivers.gameObject.activeInHierarchy) { lMP.Add(m_MPipeDivers); }
				if (m_MPipeCollections.gameObject.activeInHierarchy) { lMP.Add(m_MPipeCollections); }
				ComputeLScale(lMP);

				firstUpdate = false;
			}
		}

		public override void ComputeConfig(MegaSandboxConfig config)
		{
			base.ComputeConfig(config);

			m_NumX.SetActive(config.NumX);

			// Every group is initialised before any pipes are assigned to it.
			m_MPipeNbr.Init();
			m_MPipeNums.Init();
			m_MPipeNumsModel.Init();
			m_MPipeDivers.Init();
			m_MPipeCollections.Init();

			List<MultiPipeBase> lMP = new List<MultiPipeBase>();
			List<string> lPipes = new List<string>();

			//// Numbers
			if (config.Number1) { lPipes.Add("Pipe_Number1"); }
			if (config.Number10) { lPipes.Add("Pipe_Number10"); }
			// lMP collects only the groups that received pipes; ConfigureMPipe deactivates the
			// others.
			ConfigureMPipe(m_MPipeNbr, lPipes, ref lMP);

			/// Nums
			lPipes.Clear();
			if (config.Nums) { lPipes.Add("Pipe_Nums"); }
			if (config.Nums1) { lPipes.Add("Pipe_Nums1_MultipleCreation"); }
			if (config.Nums5) { lPipes.Add("Pipe_Nums5_MultipleCreation"); }
			if (config.Nums10) { lPipes.Add("Pipe_Nums10_MultipleCreation"); }
			if (config.NoomFence) { lPipes.Add("Pipe_NoomFence"); }
			ConfigureMPipe(m_MPipeNums, lPipes, ref lMP);

			/// Num model
			lPipes.Clear();
			if (config.NumsModel) { lPipes.Add("Pipe_NumsModel"); }
			ConfigureMPipe(m_MPipeNumsModel, lPipes, ref lMP);


			lPipes.Clear();
			if (config.Patti) { lPipes.Add("Pipe_Patti"); }
			if (config.Dede) { lPipes.Add("Pipe_Dede"); }
			if (config.Doigts) { lPipes.Add("Pipe_Doigts"); }
			if (config.Domino) { lPipes.Add("Pipe_Dominos"); }

			//// Coins
			ConfigureMPipe(m_MPipeDivers, lPipes, ref lMP);
			// Coins need the Divers group even when no named pipe went into it, so that group is
			// cleared, reactivated and added to the layout list.
			if (config.Coins || config.CoinsSimple)
			{
				if (!lMP.Contains(m_MPipeDivers))
				{
					m_MPipeDivers.ClearPipes();
					m_MPipeDivers.gameObject.SetActive(true);
					lMP.Add(m_MPipeDivers);
				}
			}

			if (config.Coins)
			{
				//// instantiate the pipe
				PipeVlb pipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(m_PipeBk.GetElement("CoinsGeneric"));
				// Both coin variants use the CoinsGeneric pipe prefab and differ only in their
				// output prefab.
				pipe.m_OutPutPrefab = m_VlbBk.GetElement("CoinsDragable");
				m_MPipeDivers.AddPipe(pipe);
			}

			if (config.CoinsSimple)
			{
				//// instantiate the pipe
				PipeVlb pipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(m_PipeBk.GetElement("CoinsGeneric"));
				pipe.m_OutPutPrefab = m_VlbBk.GetElement("CoinsSimpleDragable");
				m_MPipeDivers.AddPipe(pipe);
			}

			/// Collections
			lPipes.Clear();

			if (config.Pommes) { lPipes.Add("Pipe_Pommes"); }
			if (config.Papillons) { lPipes.Add("Pipe_Papillons"); }
			if (config.Voitures) { lPipes.Add("Pipe_Voitures"); }
			if (config.CowBoys) { lPipes.Add("Pipe_CowBoys"); }
			if (config.Arbres) { lPipes.Add("Pipe_Arbres"); }
			if (config.Animaux) { lPipes.Add("Pipe_Animaux"); }


			ConfigureMPipe(m_MPipeCollections, lPipes, ref lMP);

			m_MPipeNbr.SetMaxValue(config.MaxValue);
			m_MPipeNums.SetMaxValue(config.MaxValue);
			m_MPipeNumsModel.SetMaxValue(config.MaxValue);
			m_MPipeDivers.SetMaxValue(config.MaxValue);
			m_MPipeCollections.SetMaxValue(config.MaxValue);
			// Only the collections group gets these container and explode settings.
			m_MPipeCollections.SetUseContainer(false);
			m_MPipeCollections.SetAllowExplode(true);

			// -1 means no max-at-once limit; any other value replaces every group's simple max
			// value, which is set to -1.
			if (config.MaxAtOnce != -1)
			{
				//// set cancel the simple limit
				m_MPipeNbr.SetMaxValue(-1);
				m_MPipeNums.SetMaxValue(-1);
				m_MPipeNumsModel.SetMaxValue(-1);
				m_MPipeDivers.SetMaxValue(-1);
				m_MPipeCollections.SetMaxValue(-1);

				//// Max at Once
				m_MPipeNbr.SetMaxAtOnceValue(config.MaxAtOnce);
				m_MPipeNums.SetMaxAtOnceValue(config.MaxAtOnce);
				m_MPipeNumsModel.SetMaxAtOnceValue(config.MaxAtOnce);
				m_MPipeDivers.SetMaxAtOnceValue(config.MaxAtOnce);
				m_MPipeCollections.SetMaxAtOnceValue(config.MaxAtOnce);
			}

			// Position and scale are computed only over the groups that got pipes or coins.
			ComputeLPos(lMP);
			ComputeLScale(lMP);

			m_SglCaps.gameObject.SetActive(config.CapsSgl);
			m_DlbCaps.gameObject.SetActive(config.CapsDbl);
			m_SglCaps0.gameObject.SetActive(config.CapsSgl);
			m_DlbCaps0.gameObject.SetActive(config.CapsDbl);
			// With Levier, the plain pair keeps the state set from config and the 0 pair is
			// hidden; without Levier it is the reverse.
			if (config.Levier)
			{
				//// Ouch is inverted, Oh My God
				m_DlbCaps0.gameObject.SetActive(false);
				m_SglCaps0.gameObject.SetActive(false);
			}
			else
			{
				m_DlbCaps.gameObject.SetActive(false);
				m_SglCaps.gameObject.SetActive(false);
			}

			m_MaxValue = config.BoxLimit;

			//// Decompose confg number
			PipeVlb pipevlb= m_MPipeNums.gameObject.GetComponentsRecu<PipeVlb>()[0];
			pipevlb.CanDecomposeTenth = config.DecomposeTen;
		}

		void ComputeLPos(List<MultiPipeBase> _lMP)
		{
			if (_lMP.Count > 0)
			{
				// The anchors split the width into Count + 1 equal parts: three groups get 0.25,
				// 0.5 and 0.75, and one group gets 0.5.
				float xAnchor = 1f / (_lMP.Count + 1);
				for (int i = 0; i < _lMP.Count; i++)
				{
					_lMP[i].SetXAnchor(xAnchor * (i + 1));
				}
			}
			if (_lMP.Count == 1)
			{
				_lMP[0].SetXAnchor(0.5f);
			}
		}

		void ComputeLScale(List<MultiPipeBase> _lMP)
		{
			if (_lMP.Count < 2) { return; }

			float width = 0;
			foreach(MultiPipeBase mP in _lMP)
			{
				width += mP.gameObject.BoundsRender().size.x;
				width += minPipeSpacing;
			}
			// Spacing is added after every group, so the trailing gap is removed: widths 4 and 5
			// with 0.5 spacing give 9.5.
			width -= minPipeSpacing;

			// The groups may use Count/(Count+1) of the camera's world width, which is 2 ×
			// orthographicSize × aspect; this matches the spread of the anchors.
			float mPipeWidthShare = _lMP.Count / (_lMP.Count + 1f);
			float camWidth = Camera.main.orthographicSize * 2 * Camera.main.aspect * mPipeWidthShare;

			float excess = width - camWidth;
			if (excess > 0)
			{
				// Example: a width of 12 against 10 available gives an excess of 2 and a scaling
				// of 12/14 ≈ 0.857. The scale is set outright, not multiplied with the current
				// one.
				float scaling = width / (width + excess);
				Debug.Log("Scaling is " + scaling);

				foreach (MultiPipeBase mP in _lMP)
				{
					CamOrthoSync cos = mP.GetComponent <CamOrthoSync>();
					if (cos != null)
					{
						// When a group has a CamOrthoSync, the scale goes into its m_ScaleOri
						// instead of onto the transform directly.
						cos.m_ScaleOri = Vector3.one * scaling;
					}
					else
					{
						mP.transform.localScale = Vector3.one * scaling;
					}
				}
			}
		}

		void ConfigureMPipe(MultiPipeBase _mP, List<string> _pipes, ref List<MultiPipeBase> _lP)
		{
			if (MultiPipeBase.ConfigureMPipe(_mP, _pipes))
			{
				_lP.Add(_mP);
			}
			else
			{
				_mP.gameObject.SetActive(false);
			}
		}

		protected override void UpdateInternal()
		{
			base.UpdateInternal();
			// The scale oscillates between 0.465 and 0.535 with a period of about 1.8 s (2π /
			// 3.5). Using realtimeSinceStartup keeps it independent of the time scale, and every
			// call overwrites the capsules' localScale.
			Vector3 scale = Vector3.one * .5f + Vector3.one * Mathf.Sin(Time.realtimeSinceStartup * 3.5f) * 0.035f;
			m_DlbCaps.transform.localScale = scale;
			
			m_SglCaps.transform.localScale = scale;

			m_SglCaps0.transform.localScale = scale;
			m_DlbCaps0.transform.localScale = scale;
		}

		public void SetNumBoxMax(GameObject _go)
		{
			NumBoxBase nb = _go.GetComponent<NumBoxBase>();
			// Objects without a NumBoxBase are left unchanged.
			if (nb != null)
			{
				nb.SetMax(m_MaxValue);
			}
		}

		public void AddPipeListenerToNums(UnityAction<ValuableBase> _Func)
		{
			// Only ejections from the Nums group reach the listener.
			m_MPipeNums.m_EvtEjectVlb.AddListener(_Func);
		}

		public Vector3 GetPipeNumPosition()
		{
			return m_MPipeNums.transform.position;
		}
	}
}
