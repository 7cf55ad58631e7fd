/*
 * Moves a worm Movable after the pointer. While following, each frame with an active touch or
 * mouse press converts the pointer to world space and sets it as the worm's target. On the first
 * frame without input, it sends the worm away along its last direction of motion. StopFollowing
 * parks the worm at a given point until StartFollowing is called.
 */
using TalreLin.School.Stickers.Views.Movable;
using UnityEngine;
using Zenject;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	public class StickerWormManager : MonoBehaviour
	{
		[Inject]
		private MultiTouchMgr touchMgr;
		
		[SerializeField]
		private Movable.Movable worm;

		[SerializeField]
		private MovableTracker wormTracker;

		public Movable.Movable Worm => worm;

		private Vector3 velocity = Vector3.one;

		private Vector3 positionPast;
		private Vector3 position;
		
		private bool following = true;
		private bool wormOut = false;
		

		void Update()
		{
			if (following)
			{
				if (touchMgr.CurrentState != MultiTouchMgr.TouchState.None)
				{
					// The first touch takes precedence over the mouse; ScreenToWorldPoint receives
					// a pointer z of 0.
					Vector3 pointerPosition = Input.touchCount > 0 ? new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y) : Input.mousePosition;
					position = Camera.main.ScreenToWorldPoint(pointerPosition);

					// velocity is the offset from the previous frame's pointer position; a frame
					// without motion keeps the last one.
					if (position != positionPast)
						velocity = position - positionPast;
					positionPast = position;

					worm.SetTarget(position, false);

					wormOut = false;
				}
				else if (!wormOut)
				{
					wormOut = true;

					// For example, with orthographicSize 5 the worm is sent 15 world units along
					// its last direction. wormOut makes this happen only once per release.
					velocity.Normalize();

					var newPos = worm.transform.position + velocity * Camera.main.orthographicSize * 3;

					worm.SetTarget(newPos, false);
				}
			}
			else if (wormTracker)
			{
				for (int i = 0;i < wormTracker.TrackPositions.Count - 1; i++)
				{
					var origin = wormTracker.TrackPositions[i];
					var destination = wormTracker.TrackPositions[i+1];
				}
			}
		}


		private void OnDrawGizmos()
		{
			Gizmos.DrawLine(position, position + velocity);
		}


		public void StopFollowing(Vector3 position)
		{
			worm.SetTarget(position, false);
			following = false;
		}


		public void StartFollowing()
		{
			following = true;
		}
	}
}
