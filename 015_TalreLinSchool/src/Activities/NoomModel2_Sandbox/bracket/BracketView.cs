/*
 * Draws a bracket of a given length from five sprites: end pieces at its start and end, a middle
 * piece at its center, and two stretched fillers on either side. Changing the size or the left
 * offset lays every piece out again, and the size is never below 1.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class BracketView : MonoBehaviour
	{
		#region Attributes
		[SerializeField] private SpriteRenderer left;
		[SerializeField] private SpriteRenderer middleLeft;
		[SerializeField] private SpriteRenderer middle;
		[SerializeField] private SpriteRenderer middleRight;
		[SerializeField] private SpriteRenderer right;

		private float leftOffset = 0f;
		
		private float size = 1f;
		#endregion

		#region Accessors
		public float LeftOffset
		{
			get
			{
				return leftOffset;
			}
			set
			{
				SetLeftOffset(value);
			}
		}

		public float Size
		{
			get
			{
				return size;
			}
			set
			{
				SetSize(value);
			}
		}
		#endregion

		#region Class own
		private void SetLeftOffset(float _offset)
		{
			leftOffset = _offset;
			// Applying the current size again moves every sprite to the new offset.
			SetSize(size);
		}

		private void SetSize(float _size)
		{
			size = Mathf.Max(1f, _size);

			if (size > 0f)
			{
				left.transform.localPosition = new Vector3(leftOffset, 0f, 0f);

				// With offset 0 and size 5, left sits at 0, right at 4 and middle at 2, and each
				// filler is 2.35 wide.
				right.transform.localPosition = new Vector3(leftOffset + size - 1f, 0f, 0f);

				middle.transform.localPosition = new Vector3(leftOffset + (size - 1f) * 0.5f, 0f, 0f);

				middleLeft.transform.localPosition = middle.transform.localPosition;
				middleRight.transform.localPosition = middle.transform.localPosition;

				middleLeft.size = new Vector2(size * 0.5f - 0.15f, 1f);
				middleRight.size = new Vector2(size * 0.5f - 0.15f, 1f);
			}
		}

		public void SetColor(Color _color)
		{
			left.color = _color;
			middleLeft.color = _color;

			middle.color = _color;
			middleRight.color = _color;

			right.color = _color;
		}
		#endregion
	}
}
