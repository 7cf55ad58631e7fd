/*
 * Drag handle that forwards the start, move and end of a drag to the ValueTileGroup above it in
 * the hierarchy. It scales itself up to 1.2 while held and back to 1 on release.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.WordProblem
{
	public class TileGroupDragBtn : MonoBehaviour, IDraggableObject
	{
		private ValueTileGroup group;

		void Start()
		{
			group = GetComponentInParent<ValueTileGroup>();
		}

		public void StartMove(Vector2 pos)
		{
			transform.DOScale(new Vector3(1.2f, 1.2f), 0.15f).SetEase(Ease.OutBack);
			group.StartMove(pos);
		}

		public void Move(Vector2 pos)
		{
			group.Move(pos);
		}

		public void EndMove()
		{
			transform.DOScale(new Vector3(1f, 1f), 0.1f);
			group.EndMove();
		}
	}
}
