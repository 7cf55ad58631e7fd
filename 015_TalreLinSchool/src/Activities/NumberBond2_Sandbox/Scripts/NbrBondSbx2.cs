/*
 * Runs a sandbox where valuables are sorted to the left or right of a divider and their totals
 * shown as a number bond. ComputeConfig picks a BondLayout by name and copies its references
 * through SelectLayout, which sizes the line, chevron and links. It then adds one pipe per
 * configured entry to every MultiPipeBase in the scene. Each frame UpdateInternal re-registers
 * every tracked valuable, and each registration calls Refresh, which sums both sides and rewrites
 * the equations. StartInternal also registers valuables created from the control panel.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class NbrBondSbx2 : TalreLin.School.Core.Activities.Sandbox.ActivitySandboxController<NumberBond2SandboxConfig>
	{
		[SerializeField] private List<BondLayout> m_LBondLayout = new List<BondLayout>();
		[SerializeField]
		BondLayout m_DefaultBondLayout;

		[SerializeField] Renderer m_Line;
		[SerializeField] BondDsp m_TextLeft;
		[SerializeField] BondDsp m_TextRight;
		[SerializeField] BondDsp m_TextMain;

		[SerializeField] Trash m_Trash;
		[SerializeField] GameObject m_Chevron;

		int m_Value;
		int m_ValueLeft;
		int m_ValueRight;

		[SerializeField] private List<ValuableBase> m_LNLeft = new List<ValuableBase>();
		[SerializeField] private List<ValuableBase> m_LNRight = new List<ValuableBase>();
		[SerializeField]bool m_LayoutVertical = true;

		[SerializeField] Renderer m_Link1;
		[SerializeField] Renderer m_Link2;
		[SerializeField] Renderer m_Link3;

		[Inject] private PipeVlbBk m_PipeBk;
		[Inject] private ValueableBk m_VlbBk;

		[Inject] private ControlPanelManager controlPanelManager;

		protected override void StartInternal()
		{
			base.StartInternal();

			InitLayout();
			controlPanelManager.GetComponent<ControlPanelCreateController>().OnCreateValuableTool += RegisterNums;
		}

		private void OnDestroy()
		{
			// Unity's null check skips unsubscribing when the manager was destroyed first.
			if (controlPanelManager)
			{
				controlPanelManager.GetComponent<ControlPanelCreateController>().OnCreateValuableTool -= RegisterNums;
			}
		}

		/// <summary>
		/// Returns the layout whose GameObject name matches, or null when none does; the loop never
		/// stops early, so with duplicate names the last one wins.
		/// </summary>
		BondLayout GetLayout(string _name)
		{
			BondLayout o = null;

			for (int i = 0; i < m_LBondLayout.Count; i++)
			{
				if (m_LBondLayout[i].gameObject.name == _name)
				{
					o = m_LBondLayout[i];
				}
			}
			return o;
		}

		void InitLayout()
		{
			// The camera's full visible height, turned into full width by the aspect for a
			// horizontal layout; size 5 and aspect 1.6 give 10 or 16.
			float w = Camera.main.orthographicSize * 2;

			if (!m_LayoutVertical)
			{
				w *= Camera.main.aspect;
			}

			Vector3 Size = new Vector3(w, 0.5f, 1);
			m_Line.transform.localScale = Size;
			// Tiling is half the length, one texture repeat every 2 units.
			m_Line.GetMat().mainTextureScale =  new Vector2(w*0.5f,1);

			m_Chevron.transform.localScale = new Vector3(1, w,1);

			ComputeLink(m_Link1, m_TextMain.transform, m_TextRight.transform);
			ComputeLink(m_Link2, m_TextMain.transform, m_TextLeft.transform);
			ComputeLink(m_Link3, m_TextLeft.transform, m_TextRight.transform);
		}

		void ComputeLink(Renderer _link, Transform _go1, Transform _go2)
		{
			// Puts the link at the midpoint of its two ends, stretched to their distance and
			// turned to their direction; ends (0,2) and (2,0) give position (1,1,-0.5), length
			// about 2.83 and -45 degrees.
			Vector3 Pos= (_go1.position + _go2.position) * 0.5f;
			Pos.z = -0.5f;
			_link.transform.position = Pos;
			float ls = Vector3.Distance(_go1.position, _go2.position);
			_link.transform.localScale = new Vector3(ls,0.75f,1);
			_link.GetMat().mainTextureScale = new Vector2(ls*0.5f,1);

			Vector2 dir = _go2.position - _go1.position;
			float angle = Mathf.Atan2(dir.y, dir.x);
			AppUtils.SetZRot(_link.gameObject, angle * Mathf.Rad2Deg);
		}
		int FindDigitIndex(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				if (char.IsDigit(s[i]))
				{
					return i;
				}
			}

			return -1;
		}

		string PipeSpecialCases(PipeVlb PipeTmp, string Rep)
		{ 
			// Splits a count off from the first digit on: "NumsEat5" becomes "NumsEat" with force
			// value 5 and no container, "Nums12" becomes "Nums" with 12. With no digit the force
			// value is 1, and a tail that fails to parse, such as "1a", sets none.
			int index = FindDigitIndex(Rep);
			if (index != -1)
			{
				string input = Rep.Substring(index);
				Rep = Rep.Substring(0, index);
				if(int.TryParse(input, out var val))
					PipeTmp.SetForceValue(val);
			}
			else
			{
				PipeTmp.SetForceValue(1);
			}
			
			PipeTmp.UseContainer = Rep != "NumsEat";
			
			return Rep;
		}

		public override void ComputeConfig(NumberBond2SandboxConfig config)
		{
			base.ComputeConfig(config);
			string _layout = config.Layout;

			BondLayout LayoutSelected = GetLayout(_layout);

			if (LayoutSelected == null)
			{
				LayoutSelected = m_DefaultBondLayout;
			}

			List<string> LRep = new List<string>();
			// "A|B" yields two entries, while a null or empty string leaves the list empty and
			// adds no pipes.
			if(!string.IsNullOrEmpty(config.LRep))
				LRep = config.LRep.SplitText('|');

			List<MultiPipeBase> mp = Object.FindObjectsOfType<MultiPipeBase>().ToList();

			SelectLayout(LayoutSelected);

			PipeVlb PipeTmpPrefabPipe = m_PipeBk.GetElement("Std");

			// Each MultiPipeBase gets its own pipe per entry, so 2 multipipes and 3 entries create
			// 6 pipes.
			for (int j = 0; j < mp.Count; j++)
			{
				for (int i = 0; i < LRep.Count; i++) 
				{
					string rep = LRep[i];
					PipeVlb PipeTmp = instantiator.InstantiatePrefabForComponent<PipeVlb>(PipeTmpPrefabPipe);
					PipeTmp.ForceMultipleCreation = true;

					rep = PipeSpecialCases(PipeTmp, rep);

					GameObject go = m_VlbBk.GetElement(rep);

					PipeTmp.m_OutPutPrefab = go;
					mp[j].AddPipe(PipeTmp);
				}
			}

			// Covers every PipeVlb found under each multipipe, not only the ones just added,
			// setting CanDecomposeTenth where the output prefab is named NumsEat.
			for (int i = 0; i < mp.Count; i++)
			{
				List<PipeVlb> LPipe = mp[i].gameObject.GetComponentsRecu<PipeVlb>();
				foreach (PipeVlb pipe in LPipe)
				{
					if (pipe.m_OutPutPrefab.name == "NumsEat")
					{
						pipe.CanDecomposeTenth = true;
					}
				}
			}
		}

		void SelectLayout(BondLayout _l)
		{
			// The chosen layout may be m_DefaultBondLayout, which need not be in this list; it is
			// switched on only after all listed ones are switched off.
			for (int i = 0; i < m_LBondLayout.Count; i++)
			{
				m_LBondLayout[i].gameObject.SetActive(false);
			}

			m_Line = _l.m_Line;
			m_TextLeft = _l.m_TextLeft;
			m_TextRight = _l.m_TextRight;
			m_TextMain = _l.m_TextMain;
			m_Chevron = _l.m_Chevron;
			m_Link1 = _l.m_Link1;
			m_Link2 = _l.m_Link2;
			m_Link3 = _l.m_Link3;
			m_LayoutVertical = _l.m_LayoutVertical;

			_l.gameObject.SetActive(true);
			// Rebuilt here because the line, chevron and links now point at the new layout's
			// objects.
			InitLayout();
		}

		public void RemoveNums(GameObject _go)
		{
			ValuableBase nums = _go.GetComponentRecu<ValuableBase>();
			RemoveNums(nums);
		}

		protected override void UpdateInternal()
		{
			base.UpdateInternal();
			List<ValuableBase> LVlb = new List<ValuableBase>();
			LVlb.AddRange(m_LNRight);
			LVlb.AddRange(m_LNLeft);
			LVlb.Clean();
			for (int i = 0; i < LVlb.Count; i++)
			{
				RegisterNums(LVlb[i]);
			}
		}

		public void RemoveNums(ValuableBase _n)
		{
			if (_n != null)
			{
				m_LNLeft.Remove(_n);
				m_LNRight.Remove(_n);

				Refresh();
			}
		}

		public void RegisterMono(Component _mono)
		{
			var v = _mono as ValuableBase;
			RegisterNums(v);
		}
		public void RegisterNums(ValuableBase _n)
		{
			// A position exactly on the divider (x or y equal to 0) counts as the right side.
			if (GetSide(_n) > 0)
			{
				ResgiterNums_Right(_n);
			}
			else
			{
				ResgiterNums_Left(_n);
			}
			Refresh();
		}

		void ResgiterNums_Right(ValuableBase _n)
		{
			ResgiterNums_LL(_n, ref m_LNRight, ref m_LNLeft);
		}

		void ResgiterNums_Left(ValuableBase _n)
		{
			ResgiterNums_LL(_n, ref m_LNLeft, ref m_LNRight);
		}

		void ResgiterNums_LL(ValuableBase _n, ref List<ValuableBase> _LN, ref List<ValuableBase> _LOther)
		{
			// Adding only when absent and removing from the other list keeps each valuable on at
			// most one side, once.
			if (!_LN.Contains(_n))
			{
				_LN.Add(_n);
			}
			if (_LOther != null && _LOther.Contains(_n))
			{
				_LOther.Remove(_n);
			}
		}

		int GetSide(ValuableBase _n)
		{
			var _pos = _n.transform.position;
			return GetSide_LL(_pos, m_LayoutVertical);
		}

		int GetSide_LL(Vector3 _pos, bool _verticale)
		{
			int OUT = 0;

			if (_verticale)
			{
				if (_pos.x >= 0)
				{
					OUT = 1;
				}
				else
				{
					OUT = -1;
				}
			}
			else
			{
				if (_pos.y >= 0)
				{
					OUT = 1;
				}
				else
				{
					OUT = -1;
				}
			}
			return OUT;
		}

		public void Refresh()
		{
			// Left 3 and right 4 give main 7 and the equations "7 = 3 + 4", "3 = 7 - 4" and "4 = 7
			// - 3".
			m_ValueLeft = RefreshSide_LL(ref m_LNLeft, m_TextLeft);
			m_ValueRight = RefreshSide_LL(ref m_LNRight, m_TextRight);
			m_Value = m_ValueLeft + m_ValueRight;
			m_TextMain.SetValue(m_Value.ToString());
			RefreshEqts();
		}

		void RefreshEqts()
		{
			string main = "";
			string left = "";
			string right = "";

			main = m_Value.ToString() + " = " + m_ValueLeft.ToString() + " + " + m_ValueRight.ToString();
			left = m_ValueLeft.ToString() + " = " + m_Value.ToString() + " - " + m_ValueRight.ToString();
			right = m_ValueRight.ToString() + " = " + m_Value.ToString() + " - " + m_ValueLeft.ToString();

			m_TextLeft.SetEqt(left);
			m_TextRight.SetEqt(right);
			m_TextMain.SetEqt(main);
		}

		int RefreshSide_LL(ref List<ValuableBase> _L, BondDsp _txt)
		{
			_L.Clean();
			int o = 0;

			for (int i = 0; i < _L.Count; i++)
			{
				o += _L[i].IntValue;
			}
			_txt.SetValue(o.ToString());
			return o;
		}

		/// <summary>
		/// Returns the live list the controller edits, not a copy.
		/// </summary>
		public List<ValuableBase> GetLLeft()
		{
			return m_LNLeft;
		}

		public List<ValuableBase> GetLRight()
		{
			return m_LNRight;
		}
	}
}
