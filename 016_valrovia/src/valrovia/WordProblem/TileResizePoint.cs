/*
 * Corner drag handle that passes drags to its tile's resize methods and can be linked to a
 * neighbouring tile. Init fixes which side the handle belongs to. IsStickWithLinkedTile reports
 * whether the facing edges of the two tiles are close. Against a static bracket the check is
 * recomputed on every call. Against any other tile, once the check is true it stays latched until
 * the link is cleared.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
	public class TileResizePoint : MonoBehaviour, IDraggableObject 
	{
		public ValueTileBase LinkedTile { get; private set; }

		private Animator animator;
		private ValueTileBase currentTile;
		private LinkTileSide linkSide;
		private Collider2D col;
		private bool stickWithTile;

		void Awake()
		{
			animator = GetComponent<Animator>();
			col = GetComponent<Collider2D>();
		}
 
		public void Init(ValueTileBase tile)
		{
			currentTile = tile;
			// Must run after the handle is placed: a handle left of the tile's centre counts as
			// TopLeft, anything else as TopRight.
			linkSide = (transform.position.x < currentTile.transform.position.x) ? LinkTileSide.TopLeft : LinkTileSide.TopRight;
		}

		public void StartMove(Vector2 pos)
		{
			animator.SetTrigger("select");
			currentTile.StartResize(pos, linkSide);
		}

		public void Move(Vector2 pos)
		{
			currentTile.Resize(pos);
		}

		public bool IsStickWithLinkedTile()
		{
			if (LinkedTile == null || !col.enabled)
				return false;

			// The gap between the facing edges: for TopLeft, with the current tile's left x at 100
			// and the linked tile's right x at 96, dist is 4.
			float dist = (linkSide == LinkTileSide.TopLeft)
					   ? (currentTile.LeftPoint.x - LinkedTile.RightPoint.x)
					   : (LinkedTile.LeftPoint.x - currentTile.RightPoint.x);

			if(LinkedTile is ValueBracket && (LinkedTile as ValueBracket).IsStatic)
			{
				return dist < 5f;
			}

			if (stickWithTile)
				return stickWithTile;
			else
			{
				// With a linked MinSize of 40, the handle sticks once the gap is under 20, and
				// keeps returning true afterwards.
				stickWithTile = dist < LinkedTile.MinSize / 2;
				return stickWithTile;
			}
		}

		public void EndMove()
		{
			animator.SetTrigger("unselect");
			currentTile.ResizeEnd();

			if(LinkedTile != null)
				LinkedTile.ResizeEnd();
		}

		public void SetLinkedTile(ValueTileBase newLinkedTile)
		{
			// Linking a tile to itself is ignored.
			if (newLinkedTile == currentTile)
				return;

	        LinkedTile = newLinkedTile;

			if (LinkedTile == null)
				stickWithTile = false;
		}

		public void Show(bool show)
		{
			animator.SetTrigger(show ? "show" : "hide");
			col.enabled = show;
		}
	}
}
