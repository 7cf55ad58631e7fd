/*
 * Adds puzzle behavior to a StickerCollectionView. Pieces inside its container hide their border
 * and bubble, and pieces leaving it show them again. While the collection is expanded, each frame
 * locks pieces resting on their matching item and frees pieces being dragged. Start configures the
 * collection, subscribes to container events and marks pieces already present, and OnDestroy
 * removes the same subscriptions. Each item snap spawns a particle prefab and plays a fixed sound.
 */
using TalreLin.School.Stickers.Views.Desktop;
using UnityEngine;

namespace TalreLin.School.Stickers.Views.Sticker.Puzzle
{
	[RequireComponent(typeof(StickerCollectionView))]
	public class StickerPuzzleView : MonoBehaviour
	{
		[SerializeField]
		private StickerCollectionView collection;
		[SerializeField]
		private ParticleSystem puzzlePieceAchievedParticlesPrefab;

		void Start()
		{
			collection.AutoSpanItemOnExpansion = false;
			collection.AutoSpanItemDistance = 50;

			collection.Container.onElementRollIn += OnElementRollIn;
			collection.Container.onElementRollOut += OnElementRollOut;
			collection.Container.onElementAdded += OnElementAdded;
			collection.Container.onElementRemoved += OnElementRemoved;
			collection.Container.onElementMoveEnd += OnElementMoveEnd;
			collection.onCollectionItemSnapBegin += onCollectionItemSnapped;
			// Pieces already in the container were added before the subscriptions existed, so they
			// get no onElementAdded call and are marked inside here.
			foreach (var element in collection.Container.Elements)
			{
				var puzzlePiece = element.GetComponent<StickerPuzzlePieceView>();
				if (puzzlePiece)
				{
					OnStickerPuzzlePieceAdded(puzzlePiece);
				}
			}
		}

		void Update()
		{
			if (collection.Expanded)
			{
				// Completeness is computed once per frame and applied to every resting piece, so
				// all placed pieces switch to RightPlaceComplete in the frame the collection
				// becomes complete.
				var complete = collection.IsCollectionComplete();
				foreach (var element in collection.Container.Elements)
				{
					if (!element.Movable.Moving)
					{
						// The matching item is found by the element's name, and pieces with no
						// matching item are left unchanged.
						var item = collection.GetCollectionItem(element.name);
						if (item)
						{
							Vector3 pos = element.transform.localPosition;
							// A piece counts as placed when its x and y each differ from the
							// item's by less than 0.01, and z is ignored. For example, an item at
							// (120, 40) and a piece at (120.005, 39.998) match.
							if (Mathf.Abs(item.position.x - pos.x) < 0.01f && Mathf.Abs(item.position.y - pos.y) < 0.01f)
							{
								element.GetComponent<StickerPuzzlePieceView>().State = complete ? StickerPuzzlePieceView.PuzzleState.RightPlaceComplete : StickerPuzzlePieceView.PuzzleState.RightPlaceIncomplete;
								// The first sibling draws first in UI ordering, so placed pieces
								// sit behind loose ones.
								element.transform.SetAsFirstSibling();
							}
						}
					}
					else
					{
						var puzzlePiece = element.GetComponent<StickerPuzzlePieceView>();
						if (puzzlePiece)
						{
							// Moved to the last sibling so a dragged piece renders above the
							// others, and set back to Normal so dragging stays enabled.
							puzzlePiece.transform.SetAsLastSibling();
							puzzlePiece.State = StickerPuzzlePieceView.PuzzleState.Normal;
						}
					}
				}
			}
		}

		private void onCollectionItemSnapped(StickerCollectionView collection, StickerView item)
		{
			// Spawned at the item's world position with no parent, so later movement of the
			// collection does not carry it.
			var epicParticles = Instantiate(puzzlePieceAchievedParticlesPrefab, item.transform.position, Quaternion.identity, null);
			SoundMgr.PlaySoundOnCam("Sounds/victory", 0.4f);
		}

		void OnDestroy()
		{
			collection.Container.onElementRollIn -= OnElementRollIn;
			collection.Container.onElementRollOut -= OnElementRollOut;
			collection.Container.onElementAdded -= OnElementAdded;
			collection.Container.onElementRemoved -= OnElementRemoved;
			collection.Container.onElementMoveEnd -= OnElementMoveEnd;
			collection.onCollectionItemSnapBegin -= onCollectionItemSnapped;
		}

		private void OnElementMoveEnd(Container container, Element element, Vector3 position)
		{
		}

		private void OnElementRemoved(Container container, Element element)
		{
			var puzzlePiece = element.GetComponent<StickerPuzzlePieceView>();
			// Acts only when the container's GameObject has a StickerPuzzleView; otherwise the
			// event is ignored.
			var puzzleView = container.GetComponent<StickerPuzzleView>();
			if (puzzlePiece && puzzleView)
			{
				OnStickerPuzzlePieceRemoved(puzzlePiece);
			}
		}

		private void OnElementAdded(Container container, Element element)
		{
			var puzzlePiece = element.GetComponent<StickerPuzzlePieceView>();
			var puzzleView = container.GetComponent<StickerPuzzleView>();
			if (puzzlePiece && puzzleView)
			{
				OnStickerPuzzlePieceAdded(puzzlePiece);
			}
		}

		private void OnElementRollOut(Container container, Element element, Vector3 position)
		{
			// Unlike the add and roll-in handlers, this does not check the container, so any
			// roll-out marks the piece as outside.
			var puzzlePiece = element.GetComponent<StickerPuzzlePieceView>();
			if (puzzlePiece)
			{
				OnStickerPuzzlePieceRemoved(puzzlePiece);
			}
		}

		private void OnElementRollIn(Container container, Element element, Vector3 position)
		{
			var puzzlePiece = element.GetComponent<StickerPuzzlePieceView>();
			var puzzleView = container.GetComponent<StickerPuzzleView>();
			// A roll-in counts only while the owning collection is expanded.
			if (puzzlePiece && puzzleView && puzzleView.GetComponent<StickerCollectionView>().Expanded)
			{
				OnStickerPuzzlePieceAdded(puzzlePiece);
			}
		}

		private void OnStickerPuzzlePieceAdded(StickerPuzzlePieceView puzzlePiece)
		{
			puzzlePiece.Outside = false;
		}

		private void OnStickerPuzzlePieceRemoved(StickerPuzzlePieceView puzzlePiece)
		{
			puzzlePiece.Outside = true;
		}
	}
}
