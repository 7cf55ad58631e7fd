/*
 * Shows a number bond that is filled when a valuable is dropped on m_VlbSpot: OnCompute ignores
 * values below 1 and any drop while the bond is filled, otherwise it resets and calls SetValue.
 * SetValue builds the top and left Nums under m_Root through NumsFactory, then attaches the left
 * one to m_Rglt with drag limits from 0 to the value. SetSubValue moves m_Rglt to a new height and
 * refreshes the side labels, their buttons and the plus sign. UpdateNums compares a Nums with the
 * left and right fields by reference to decide which label to refresh. Start must run first,
 * because it wires the drop and reglette events.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Utilities;
using System;
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond_Sandbox.Scripts
{
	public class BondTools : BondToolBase
	{
		[SerializeField]
		private RendererAnchor m_RA;

		[SerializeField]
		private ValuableSpot m_VlbSpot;

		[SerializeField]
		private GameObject m_Root;

		[SerializeField]
		private RegletteNums m_Rglt;

		private Nums m_CurrentNums;

		private Nums m_NumsLeft;

		private Nums m_NumsRight;

		public Action m_OnValueChanged;

		public Action m_OnRgltUp;

		[SerializeField]
		private Touchable m_BtLeft;

		[SerializeField]
		private Touchable m_BtRight;

		/// <summary>
		/// Name of the prefab passed to NumsFactory; it is also copied into m_Rglt in Start and
		/// SetValue.
		/// </summary>
		public string m_NumsPrefab = "NumsModelBond";

		public float m_PlusScl = 1;

		public GameObject m_Reglette;

		public bool m_NumbersAreIncolor = true;

		/// <summary>
		/// When false, UpdateNums keeps the side labels' text and colour but still moves them and
		/// their buttons.
		/// </summary>
		public bool m_UpdateNums = true;

		#region Getters & Setters

		public RegletteNums Rglt
		{
			get { return m_Rglt; }
		}

		public Touchable BTLeft
		{
			get { return m_BtLeft; }
		}

		public Touchable BtRight
		{
			get { return m_BtRight; }
		}

		public Nums NumsUp
		{
			get { return m_CurrentNums; }
			set
			{
				// UpdateNums only changes a label when the Nums is also m_NumsLeft or m_NumsRight,
				// so setting NumsUp on its own just reparents it.
				m_CurrentNums = RegisterNums_LL(value);
				UpdateNums(m_CurrentNums);
			}
		}

		public Nums NumsLeft
		{
			get { return m_NumsLeft; }
			set
			{
				m_NumsLeft = RegisterNums_LL(value);
				UpdateNums(m_NumsLeft);
			}
		}

		public Nums NumsRight
		{
			get { return m_NumsRight; }
			set
			{
				m_NumsRight = RegisterNums_LL(value);
				UpdateNums(m_NumsRight);
			}
		}

		#endregion Getters & Setters Getters & Setters

		void Start()
		{
			m_VlbSpot.m_OnCompute += OnCompute;
			m_RA.Compute();

			// The delegate's value is read at this point, so handlers added to m_OnValueChanged or
			// m_OnRgltUp after Start never reach m_Rglt.
			m_Rglt.m_OnValueChange += m_OnValueChanged;
			m_Rglt.m_Dgbl.m_DraggedEnd += m_OnRgltUp;
			m_Rglt.m_NumsPrefab = m_NumsPrefab;
		}

		public override void SetValue(int _value)
		{
			if (m_OnValueSet != null)
			{
				m_OnValueSet.Invoke();
			}
			// Reset hides m_Rglt, so it must be shown again before the new Nums are attached to
			// it.
			m_Rglt.gameObject.SetActive(true);
			m_Rglt.m_NumsPrefab = m_NumsPrefab;
			m_IsFilled = true;
			m_Rglt.gameObject.SetActive(true);
			m_CurrentValue = _value;
			m_TextUp.text = m_CurrentValue.ToString();
			if (m_NumbersAreIncolor)
			{
				m_TextUp.color = colorBundle.GetColor(m_CurrentValue.ToString(), Color.black);
			}
			else
			{
				m_TextUp.color = Color.black;
			}
			ComputeNums_LL();
			m_RA.Compute();

			if (m_OnNewBond != null)
			{
				m_OnNewBond.Invoke();
			}
		}

		public override void SetSubValue(int _valueLeft)
		{
			// X 2 is the column of the left Nums; SetSubValue(3) puts the reglette at (2, 3, 0).
			m_Rglt.transform.localPosition = new Vector3(2, _valueLeft, 0);
			m_Rglt.Stash_LL();
			m_Rglt.Compute();

			if (m_NumsLeft != null)
			{
				UpdateNums(m_NumsLeft);
			}

			if (m_NumsRight != null)
			{
				UpdateNums(m_NumsRight);
			}
		
			// Runs after the left Nums has been refreshed, because the plus sign is placed from
			// m_NumsLeft.
			ComputePlus();
		}

		private void ComputeNums_LL()
		{
			//Create Up NUms
			Nums upNums = NumsFactory.CreateNums(instantiator, m_CurrentValue, m_NumsPrefab);
			upNums.transform.parent = m_Root.transform;
			upNums.transform.localRotation = Quaternion.identity;
			upNums.transform.localPosition = new Vector3(0.5f, 0, 0);
			// The top label sits at half the value along x, so a value of 6 puts it at x 3.
			m_TextUp.transform.localPosition = new Vector3(upNums.Value * 0.5f, 0, 0);
			m_CurrentNums = upNums;

			//Create Left Nums
			Nums leftNums = NumsFactory.CreateNums(instantiator, m_CurrentValue, m_NumsPrefab);
			leftNums.transform.parent = m_Root.transform;
			leftNums.transform.localRotation = Quaternion.identity;
			leftNums.transform.localPosition = new Vector3(2, 0, 0);
			m_NumsLeft = leftNums;

			//Add reglette drag on Left Nums
			m_Rglt.AttachNums(leftNums);
			// The drag is limited along y from 0 to the value, so for 6 the reglette moves between
			// y 0 and y 6.
			m_Rglt.m_Dgbl.m_BornMax = new Vector3(0, m_CurrentValue, 0);
			m_Rglt.m_Dgbl.m_BornMin = new Vector3(0, 0, 0);
			m_Rglt.transform.localPosition = new Vector3(2, 1, 0);
			m_Rglt.Stash_LL();
			m_Rglt.Compute();

			if (m_NumsLeft != null)
			{
				UpdateNums(m_NumsLeft);
			}

			if (m_NumsRight != null)
			{
				UpdateNums(m_NumsRight);
			}
			m_NumsLeft.gameObject.SetActive(true);
			m_NumsRight.gameObject.SetActive(true);
			m_CurrentNums.gameObject.SetActive(true);
		}

		private void OnCompute(ValuableBase _vlb)
		{
			// A rejected drop leaves the dropped object in place; it is destroyed only after it
			// sets a value.
			if (_vlb.IntValue < 1 || m_IsFilled)
			{
				return;
			}

			if (m_CurrentNums != null)
			{
				Reset();
			}
			SetValue(_vlb.IntValue);

			Destroy(_vlb.gameObject);
		}

		private Nums RegisterNums_LL(Nums _ns)
		{
			_ns.transform.parent = m_Root.transform;
			_ns.transform.localRotation = Quaternion.identity;

			return _ns;
		}

		public void UpdateNums(Nums _n)
		{
			if (_n == m_NumsLeft)
			{
				if (m_UpdateNums)
				{
					UpdateNums_LL(m_NumsLeft, m_TextLeft);
				}
				// This fixed position replaces the one UpdateNums_LL wrote, so only its text and
				// colour remain for the left label.
				m_TextLeft.transform.localPosition = new Vector3(2, -1, 0);
				m_BtLeft.transform.position = m_TextLeft.transform.position;
				m_ValueLeft = _n.IntValue;
			}

			if (_n == m_NumsRight)
			{
				if (m_UpdateNums)
				{
					UpdateNums_LL(m_NumsRight, m_TextRight);
				}
				// The right label sits one unit above the top value, so for 6 it is at y 7.
				m_TextRight.transform.localPosition = new Vector3(2, m_CurrentValue + 1, 0);
				m_BtRight.transform.position = m_TextRight.transform.position;
				m_ValueRight = _n.IntValue;
			}
		}

		private void UpdateNums_LL(Nums _n, TextMesh _txt)
		{
			_txt.text = _n.IntValue.ToString();
			// Y is the Nums height plus half its value: a Nums at y 2 with value 4 gives y 4.
			_txt.transform.localPosition = new Vector3(3.5f, _n.transform.localPosition.y + _n.IntValue * 0.5f, 0);
			if (m_NumbersAreIncolor)
			{
				_txt.color = colorBundle.GetColor(_n.IntValue.ToString(), Color.black);
			}
			else
			{
				_txt.color = Color.black;
			}
		}

		public override void Reset()
		{
			// m_Rglt lets go of its Nums before they are destroyed.
			m_Rglt.Detach(true);
			if (m_CurrentNums != null)
			{
				Destroy(m_CurrentNums.gameObject);
			}
			m_CurrentNums = null;

			if (m_NumsLeft != null)
			{
				Destroy(m_NumsLeft.gameObject);
			}
			m_NumsLeft = null;

			if (m_NumsRight != null)
			{
				Destroy(m_NumsRight.gameObject);
			}
			m_NumsRight = null;

			m_CurrentValue = 0;
			m_TextUp.text = EquationQuizUtility.UnknownVariableLiteral;
			m_TextUp.color = Color.black;
			m_TextLeft.text = "";
			m_TextRight.text = "";
			m_TextRight.transform.localPosition = Vector3.zero;
			m_TextLeft.transform.localPosition = Vector3.zero;
			m_ValueLeft = 0;
			m_ValueRight = 0;
			m_Rglt.gameObject.SetActive(false);
		
			// Clears anything else left under m_Root, such as the plus object.
			m_Root.ClearAllChild();
			m_IsFilled = false;
		}

		public override void ComputePlus()
		{
			// The old plus is removed first, so at most one exists.
			if (m_PlusGo != null)
			{
				Destroy(m_PlusGo);
			}

			if (m_DisplayPlus)
			{
				m_PlusGo = instantiator.InstantiatePrefab(m_PrefabPlus);
				m_PlusGo.transform.parent = m_Root.transform;
				// The plus is moved by the left value along x and by -1 along z: a left Nums at
				// (2, 3, 0) with value 4 puts it at (6, 3, -1).
				m_PlusGo.transform.position = m_NumsLeft.transform.position + new Vector3(m_NumsLeft.IntValue, 0, -1);
			    m_PlusGo.transform.localScale = Vector3.one * m_PlusScl;
			}
		}

		public void ShowBarsAndSides(bool _b)
		{
			// Toggles the parent of m_Rglt, so everything under that parent is shown or hidden
			// with it.
			m_Rglt.transform.parent.gameObject.SetActive(_b);
		}
	}
}
