/*
 * Drives one end handle of a bracket: dragging it changes the bracket's value in whole units, and
 * the handle and its collider are re-placed whenever the value changes. OnStartDrag records the
 * handle x and the bracket value. OnDrag applies rounded offsets from that record and rebases
 * after each step. Releasing snaps the handle back to the bracket's end. A left handle inverts the
 * offset and also shifts the bracket so its right end stays fixed.
 */
using UnityEngine;

using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class BracketSizer : MonoBehaviour
	{
		#region Attributes
		public BracketModel bracket;
		public Dragable drageable;

		[SerializeField] private BoxCollider boxcollider;

		[SerializeField] private float controllerCenterY;
		[SerializeField] private float controllerSize = 0.75f;
		[SerializeField] private float colliderCenterX = 0.35f;
		[SerializeField] private bool leftSizer;

		private float startDragValue;
		private int bracketStartValue;
		#endregion

		#region MonoBehaviour API
		private void Awake()
		{
			drageable.m_DraggedStart += OnStartDrag;
			drageable.m_Dragged += OnDrag;
			drageable.m_TouchUp += OnEndDrag;
			bracket.m_OnValueChangeVlb += RefreshPositionAndCollider;
		}

		private void Start()
		{
			RefreshPositionAndCollider(bracket);
		}

		private void RefreshPositionAndCollider(ValuableBase _bracket)
		{
			ComputeCollider();
			RefreshPosition();
		}

		private void ComputeCollider()
		{
			boxcollider.size = new Vector3(controllerSize, 1.35f, 1f);
			// A left handle mirrors the collider's x center.
			float x = leftSizer ? colliderCenterX * -1f : colliderCenterX;
			boxcollider.center = new Vector3(x, controllerCenterY, -0.25f);
		}

		private void OnDrag()
		{
			// Movement is rounded to whole units; e.g. 1.6 from the start gives 2, or -2 for a
			// left handle.
			int tmpStartToDrag = Mathf.RoundToInt(transform.localPosition.x - startDragValue);
			if (tmpStartToDrag != 0)
			{
				if (leftSizer)
				{
					tmpStartToDrag *= -1;
				}

				int tmpNewValue = Mathf.Max(1, bracketStartValue + tmpStartToDrag);
				// A step that would take the value below 1 sets it to 1, locks the handle's x
				// bound and snaps the handle back; e.g. start value 2 with offset -3.
				if (bracketStartValue + tmpStartToDrag >= 1)
				{
					LockDrageable(false);
					if (leftSizer)
					{
						bracket.transform.position += new Vector3(-tmpStartToDrag, 0f, 0f);
					}
					bracket.SetValue(tmpNewValue);
					// Rebasing makes the next offset relative to the new size instead of the drag
					// start.
					startDragValue = transform.localPosition.x;
					bracketStartValue = (int)bracket.IntValue;
				}
				else
				{
					bracket.SetValue(1f);
					LockDrageable(true);
					RefreshPosition();
				}
			}
		}

		private void LockDrageable(bool _value)
		{
			if (_value)
			{
				// In DragableBracket.BornPos a nonzero m_Born.x clamps x to m_BornMin.x and
				// m_BornMax.x, so 1 holds the handle and 0 frees it.
				drageable.m_Born.x = 1f;
				return;
			}
			drageable.m_Born.x = 0f;
		}

		private void OnStartDrag()
		{
			startDragValue = transform.localPosition.x;
			bracketStartValue = bracket.IntValue;
		}

		private void OnEndDrag()
		{
			RefreshPosition();
		}

		private void RefreshPosition()
		{
			var _pos = transform.localPosition;

			if (leftSizer)
			{
				// A left handle sits just left of the origin, and a right one just past the
				// bracket's length; e.g. value 4 puts it at 4.1.
				_pos.x = -0.1f;
			}
			else
			{
				_pos.x = bracket.Value + 0.1f;
			}

			transform.localPosition = _pos;
		}

		private void OnDestroy()
		{
			if (drageable != null)
			{
				drageable.m_DraggedStart -= OnStartDrag;
				drageable.m_Dragged -= OnDrag;
				drageable.m_TouchUp -= OnEndDrag;
			}
			if (bracket != null)
			{
				bracket.m_OnValueChangeVlb -= RefreshPositionAndCollider;
			}
		}
		#endregion
	}
}
