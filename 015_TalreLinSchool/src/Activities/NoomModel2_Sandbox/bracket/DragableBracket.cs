/*
 * Dragging for a bracket whose collider follows the bracket's value, with grid snapping and bounds
 * adjusted for it. Awake records the collider's original height and y center so that width changes
 * keep them. Snapping uses floor for negative and ceiling for positive positions, y is offset by
 * half a unit, and the y upper bound is one unit lower.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class DragableBracket : Dragable
	{
		#region Attributes
		[SerializeField] private BracketModel bracketModel;
		[SerializeField] private BoxCollider bracketCollider;

		private float initialColliderHeight;
		private float initialColliderYCenter;
		#endregion

		private void Awake()
		{
			initialColliderHeight = bracketCollider.size.y;
			initialColliderYCenter = bracketCollider.center.y;
			bracketModel.m_OnValueChange += RefreshColliderSize;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			bracketModel.m_OnValueChange -= RefreshColliderSize;
		}

		private void RefreshColliderSize(int _size)
		{
			if (bracketCollider != null)
			{
				// The collider spans the value along x from the origin; e.g. value 3 gives width 3
				// centered at 1.5.
				bracketCollider.size = new Vector3(_size, initialColliderHeight, 1f);
				bracketCollider.center = new Vector3(_size * 0.5f, initialColliderYCenter, 0f);
			}
		}

		protected override float Grid_LL(float _pos, float _grid, float _decal)
		{
			float absPos = Mathf.Abs(_pos);
			System.Func<float, int> roundFunc;
			// Floor is chosen for negative positions and ceiling otherwise. NbrV_LL applies it to
			// the absolute position, and the result times the grid step gets the sign back before
			// the offset is added.
			if (_pos < 0f)
			{
				roundFunc = Mathf.FloorToInt;
			}
			else
			{
				roundFunc = Mathf.CeilToInt;
			}
			return AppUtils.NbrV_LL(ref absPos, _grid, roundFunc) * _grid * Mathf.Sign(_pos) + _decal;
		}

		public override Vector3 GetPosGrided(Vector3 _pos)
		{
			Vector3 result = _pos;
			if (m_Grid.x != 0f)
			{
				result.x = Grid_LL(_pos.x, m_Grid.x, -m_GridDecal.x);
			}
			if (m_Grid.y != 0f)
			{
				// y is snapped from half a unit lower. x and y subtract their grid offset, while z
				// adds it.
				result.y = Grid_LL(_pos.y - 0.5f, m_Grid.y, -m_GridDecal.y);
			}
			if (m_Grid.z != 0f)
			{
				result.z = Grid_LL(_pos.z, m_Grid.z, m_GridDecal.z);
			}
			return result;
		}

		public override Vector3 BornPos(Vector3 _pos)
		{
			Transform mTransform = GetTransform();
			Vector3 pos = _pos;
			if (m_Born != Vector3.zero)
			{
				// Local bounds are applied in the parent's space by converting the point in and
				// back out.
				if (m_BornIsLocal && (mTransform.parent != null))
				{
					pos = mTransform.parent.InverseTransformPoint(pos);
				}
				pos.x = (m_Born.x != 0f) ? Mathf.Clamp(pos.x, m_BornMin.x, m_BornMax.x) : pos.x;
				// The y upper bound stops one unit short of m_BornMax.y.
				pos.y = (m_Born.y != 0f) ? Mathf.Clamp(pos.y, m_BornMin.y, (m_BornMax.y - 1f)) : pos.y;
				pos.z = (m_Born.z != 0f) ? Mathf.Clamp(pos.z, m_BornMin.z, m_BornMax.z) : pos.z;
				if (m_BornIsLocal && (mTransform.parent != null))
				{
					pos = mTransform.parent.TransformPoint(pos);
				}
			}
			return pos;
		}
	}
}
