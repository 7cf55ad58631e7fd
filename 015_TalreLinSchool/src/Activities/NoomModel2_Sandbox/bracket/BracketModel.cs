/*
 * A valued bracket that draws itself through a BracketView and a text label, and exposes its
 * value, snap side, orientation and unknown flag to the model system. Setting a value clamps it to
 * at least 1, resizes the view to that length, then recolors, flips and relabels it.
 */
using UnityEngine;

using TalreLin.School.Core.Tools.Model;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class BracketModel : Core.Valuables.Scripts.ValuableBase, IModelBlock
	{
		#region Attributes
		[SerializeField] protected BracketView bracketView;
		[SerializeField] protected Color bracketColor;
		[SerializeField] protected TextMesh valueView;
		[SerializeField] protected SnapOrientation snapOrientation = SnapOrientation.MIDDLE;
		[SerializeField] protected bool isVertical;
		[SerializeField] protected bool isX;
		#endregion

		#region Accessors
		public SnapOrientation SnapOrientation { get { return snapOrientation; } }
		public int ModelValue { get { return IntValue; } }
		public bool IsVertical { get { return isVertical; } }
		public bool IsX { get { return isX; } }
		#endregion

		#region Valuable implementation
		public override void SetValue(float _value, float _valueMax = 1000)
		{
			// Values below 1 become 1, so a bracket spans at least one unit; e.g. 0.4 becomes 1.
			float val = Mathf.Max(1f, _value);

			base.SetValue(val, _valueMax);

			bracketView.Size = val;

			RefreshView();
		}
		#endregion

		#region BracketModel own
		/// <summary>
		/// Growing on the left widens the view and moves its start left by the same amount, so the
		/// right end stays where it was.
		/// </summary>
		protected void AddLeft(float _value)
		{
			bracketView.Size += _value;
			bracketView.LeftOffset -= _value;
		}

		protected void AddRight(float _value)
		{
			bracketView.Size += _value;
		}

		protected void RefreshView()
		{
			bracketView.SetColor(bracketColor);
			valueView.color = bracketColor;

			if (snapOrientation == SnapOrientation.UP)
			{
				// Brackets snapped UP are mirrored vertically through a -1 y scale.
				bracketView.transform.localScale = new Vector3(1f, -1f, 1f);
			}
			else
			{
				bracketView.transform.localScale = new Vector3(1f, 1f, 1f);
			}

			// The label sits at half the value along x, which is the bracket's middle.
			valueView.transform.localPosition = new Vector3(Value * 0.5f, 0f, 0f);

			// A bracket flagged as the unknown shows ? instead of its value.
			if (isX)
			{
				valueView.text = "?";
			}
			else
			{
				valueView.text = IntValue.ToString();
			}
		}
		#endregion
	}
}
