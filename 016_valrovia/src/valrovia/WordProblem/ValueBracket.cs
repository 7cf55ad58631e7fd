/*
 * Bracket tile drawn over a span; its two half-images are stretched on each resize to about half
 * the width. SetMultTile links the bracket to a ValueTile, which makes it static: the resize
 * handles hide and the background switches to the static sprite. Unlinking reverses this. When the
 * bracket leaves its group, it asks the linked tile to drop it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
	public class ValueBracket : ValueTileBase
	{
	    public bool IsStatic { get; private set; }
		private Animator bracketAnimator;
		[SerializeField]
		private Image bracketsCenter;
		[SerializeField]
		private Image[] bracketsImages;

		private LinkTileSide compareSide;
		[SerializeField]
		private Image background;
		[SerializeField]
		private Sprite staticSprite;
		private ValueTile targetMultTile;

		protected override void Awake()
		{
			base.Awake();
			bracketAnimator = GetComponent<Animator>();
			CurrentColor = bracketsCenter.color;
		}

		void Start()
		{
			SetColor(bracketsImages[0].color);
			RefreshView();
		}

		public override void SetGroup(ValueTileGroup group)
		{
			base.SetGroup(group);

			// Leaving the group (null) detaches the bracket from its tile, which also resets that
			// tile's count of 0 to 1.
			if (group == null && targetMultTile != null)
				targetMultTile.RemoveFractionBracket();
		}

		public override void DestroyObject()
		{
			// Squashes the width over the same 0.1 s after which the object is destroyed.
			transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f);
			Destroy(gameObject, 0.1f); 
			base.DestroyObject();
		}

		public void SetCompareSide(LinkTileSide side)
		{
			if (compareSide == side)
				return;
			
			compareSide = side;

			// Either top side plays "up"; the other sides play "down".
			if (compareSide == LinkTileSide.TopLeft || compareSide == LinkTileSide.TopRight)
				bracketAnimator.SetTrigger("up");
			else
				bracketAnimator.SetTrigger("down");

		}

		public override void Resize(float sizeX, Vector2 pos, float moveDuration = 0)
		{
			base.Resize(sizeX, pos, moveDuration);
			// For a width of 200, each half becomes 87 wide and keeps its current height.
			Vector2 resizeCenterVect = new Vector2((sizeX / 2) - 13, bracketsImages[0].rectTransform.sizeDelta.y); 
			bracketsImages[0].rectTransform.DOSizeDelta(resizeCenterVect, moveDuration);
			bracketsImages[1].rectTransform.DOSizeDelta(resizeCenterVect, moveDuration);
		}

		public override void ApplyColor(Color _color)
		{
			base.ApplyColor(_color);
			textName.SetColor(_color);
			textValue.SetColor(_color);
			bracketsCenter.color = _color;
			foreach (var img in bracketsImages)
			{
				img.color = _color;
				// Also recolours the images nested under each half.
				foreach (var img2 in img.GetComponentsInChildren<Image>())
				{
					img2.color = _color;
				}
			}		
		}

		public void SetMultTile(ValueTile tile)
		{
	        targetMultTile = tile;

	        IsStatic = (targetMultTile != null);

			ResizePointL.Show(!IsStatic);
			ResizePointR.Show(!IsStatic);

			background.sprite = (IsStatic) ? staticSprite : null;
		}
	}
}
