/*
 * Controls how one puzzle-piece sticker looks and whether it can be dragged. Start turns off
 * flipping for its sticker. Outside shows or hides the border and bubble images together. State
 * sets alpha, drag and raycast blocking on the sticker's element. StickerPuzzleView sets Outside
 * as pieces enter or leave its container and sets State each frame.
 */
using TalreLin.School.Stickers.Views.Desktop;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Stickers.Views.Sticker.Puzzle
{
	[RequireComponent(typeof(StickerView))]
	public class StickerPuzzlePieceView : MonoBehaviour
	{
		/// <summary>
		/// Normal is draggable at full alpha, RightPlaceIncomplete is locked and dimmed, and
		/// RightPlaceComplete is locked at full alpha and stops blocking raycasts.
		/// </summary>
		public enum PuzzleState
		{
			Normal,
			RightPlaceIncomplete,
			RightPlaceComplete
		}

		[SerializeField]
		private StickerView sticker;
		[SerializeField]
		private Image border;

		[SerializeField]
		private Image bubble;
		[SerializeField]
		private CanvasGroup canvasGroup;
		[SerializeField]
		private PuzzleState state;
		[SerializeField]
		private float incompleteAlpha = 0.7f;

		public bool Outside
		{
			// Reads activeInHierarchy, so the getter also returns false when an ancestor is
			// inactive, even after being set to true.
			get { return border.gameObject.activeInHierarchy; }
			set
			{
				border.gameObject.SetActive(value);
				bubble.gameObject.SetActive(value);
			}
		}

		public Sprite Bubble
		{
			get { return bubble.sprite; }
			set { bubble.sprite = value; }
		}

		void Start()
		{
			sticker.SetHorizontalFlip(false);
			sticker.FlipWhenTap = false;

		}

		public bool Waiting {
			// True whenever alpha is below 1, which is the case in RightPlaceIncomplete when
			// incompleteAlpha is under 1.
			get { return (canvasGroup.alpha < 1f); }
			set {
			}
		}

		public PuzzleState State {
			get { return state; }
			set
			{
				state = value;

				switch (state)
				{
					case PuzzleState.Normal:
					{
						canvasGroup.alpha = 1f;
						sticker.Element.Movable.dragEnabled = true;
						break;
					}
					case PuzzleState.RightPlaceComplete:
					{
						canvasGroup.alpha = 1f;
						sticker.Element.Movable.dragEnabled = false;
						// From this state the piece stops receiving pointer input. The other cases
						// leave blocksRaycasts as it was.
						canvasGroup.blocksRaycasts = false;
						break;
					}
					case PuzzleState.RightPlaceIncomplete:
					{
						canvasGroup.alpha = incompleteAlpha;
						sticker.Element.Movable.dragEnabled = false;
						break;
					}
				}
			}
		}
	}
}
