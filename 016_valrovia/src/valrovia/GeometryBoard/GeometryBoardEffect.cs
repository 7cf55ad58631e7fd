/*
 * Plays a ripple across the board's grid of point transforms. Init stores the board type and the
 * 2D point array, and stops any running wave. BoardWave finds the active point nearest the mouse,
 * plays a swoosh and starts WaveCoroutine. Every 0.04 s the coroutine plays the current front of
 * points, then spreads to grid neighbours not yet played. Square and isometric boards step to the
 * four neighbours in the array; circle boards wrap around the second index.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.GeometryBoard {
	public class GeometryBoardEffect : MonoBehaviour {

		#region variables
		[SerializeField] private AudioClip soundSwoosh;

		private BoardyTypes boardType;
		private Transform[,] boardPointList;
		#endregion variables

		public void Init(BoardyTypes _type, Transform[,] _pointList) {
			StopAllCoroutines();
			boardType = _type;
			boardPointList = _pointList;
		}

		/// <summary>
		/// [0,0] is the first candidate even if inactive, and is replaced only by a strictly nearer
		/// active point. Null is returned only for a missing or empty array.
		/// </summary>
		private Transform GetClosestPoint(Vector2 originPoint) {
			if(boardPointList == null || boardPointList.GetLength(0) < 1)
				return null;
			Transform selectedPoint = boardPointList[0, 0];
			float closestDist = Vector2.Distance(originPoint, selectedPoint.position);
			foreach(var point in boardPointList) {
				if(point == null || !point.gameObject.activeSelf)
					continue;
				float _dist = Vector2.Distance(originPoint, point.position);
				if(_dist < closestDist) {
					closestDist = _dist;
					selectedPoint = point;
				}
			}
			return selectedPoint;
		}

		public void BoardWave() {
			Vector3 mousePos3D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Transform closestPoint = GetClosestPoint(mousePos3D);
			if(closestPoint == null)
				return;
			StartCoroutine(WaveCoroutine(closestPoint));

			PlaySwooshSound();
		}
		private void PlaySwooshSound() {
			// Each swoosh gets its own temporary object, destroyed after 2 s, so overlapping
			// sounds do not cut each other off.
			AudioSource sound = new GameObject("swooshSound").AddComponent<AudioSource>();
			sound.volume = 0.7f;
			sound.clip = soundSwoosh;
			sound.Play();
			Destroy(sound.gameObject, 2f);
		}

		/// <summary>
		/// On a 3x3 square board started at [1,1], step one plays the centre and step two the four
		/// edge points. Step three plays the four corners, which brings the count to 9 and ends the
		/// wave.
		/// </summary>
		private System.Collections.IEnumerator WaveCoroutine(Transform startPoint) {
			var pointList = boardPointList;
			var oldPointList = new System.Collections.Generic.List<Transform>();
			var movePointList = new System.Collections.Generic.List<Transform>();
			movePointList.Add(startPoint);
			int xLenght = pointList.GetLength(0);
			int yLenght = pointList.GetLength(1);
			int totalPointCount = xLenght * yLenght;
			//minus redundant points
			if(boardType == BoardyTypes.Circle) {
				// The x = 0 row counts as one point. For example, 4 by 8 gives 32 - 7 = 25.
				totalPointCount -= (yLenght - 1);
			}
			while(true) {
				foreach(var point in movePointList) {
					point.GetComponent<GeometryBoardPoint>().PlayWave();
					oldPointList.Add(point);
				}
				// The wave ends once every point has been played; inactive points are never added,
				// so it also ends when no further points remain to play.
				if(oldPointList.Count >= totalPointCount || movePointList.Count == 0)
					yield break;
				yield return new WaitForSeconds(0.04f);
				var tempPoints = new System.Collections.Generic.List<Transform>();
				switch(boardType) {
					case BoardyTypes.Square:
					case BoardyTypes.Isometric:
						tempPoints = SquareGetNextWavePoints(movePointList);
						break;
					case BoardyTypes.Circle:
						tempPoints = CircleGetNextWavePoints(movePointList);
						break;
				}
				movePointList.Clear();
				foreach(var point in tempPoints) {
					// Duplicates in the same front and points already played are dropped, so each
					// point plays at most once per wave.
					if(point.gameObject.activeSelf && !movePointList.Contains(point) && !oldPointList.Contains(point))
						movePointList.Add(point);
				}
			}
		}

		private System.Collections.Generic.List<Transform> SquareGetNextWavePoints(System.Collections.Generic.List<Transform> _pointList) {
			int xLenght = boardPointList.GetLength(0);
			int yLenght = boardPointList.GetLength(1);
			System.Collections.Generic.List<Transform> nextPoints = new System.Collections.Generic.List<Transform>();
			foreach(var point in _pointList) {
				// Each point's coordinates come from a full scan of the array.
				int x = 0;
				int y = 0;
				for(int i = 0; i < xLenght; i++) {
					for(int j = 0; j < yLenght; j++) {
						if(boardPointList[i, j] == point) {
							x = i;
							y = j;
						}
					}
				}
				if(x > 0) {
					nextPoints.Add(boardPointList[x - 1, y]);
				}
				if(x < xLenght - 1) {
					nextPoints.Add(boardPointList[x + 1, y]);
				}
				if(y > 0) {
					nextPoints.Add(boardPointList[x, y - 1]);
				}
				if(y < yLenght - 1) {
					nextPoints.Add(boardPointList[x, y + 1]);
				}
			}
			return nextPoints;
		}
		private System.Collections.Generic.List<Transform> CircleGetNextWavePoints(System.Collections.Generic.List<Transform> _pointList) {
			int xLenght = boardPointList.GetLength(0);
			int yLenght = boardPointList.GetLength(1);
			System.Collections.Generic.List<Transform> nextPoints = new System.Collections.Generic.List<Transform>();
			int x = 0;
			int y = 0;
			foreach(var point in _pointList) {
				for(int i = 0; i < xLenght; i++) {
					for(int j = 0; j < yLenght; j++) {
						if(boardPointList[i, j] == point) {
							x = i;
							y = j;
						}
					}
				}
				// A point in row 0 only steps outward to [1, 0].
				if(x < 1) {
					nextPoints.Add(boardPointList[x + 1, 0]);
					continue;
				}
				// The second index wraps, so at y = 0 the previous neighbour is yLenght - 1.
				nextPoints.Add(boardPointList[x, y > 0 ? y - 1 : yLenght - 1]);
				nextPoints.Add(boardPointList[x, y < yLenght - 1 ? y + 1 : 0]);
				if(x > 0) {
					// Stepping into row 0 always targets column 0.
					nextPoints.Add(boardPointList[x - 1, x - 1 > 0 ? y : 0]);
				}
				if(x < xLenght - 1) {
					nextPoints.Add(boardPointList[x + 1, y]);
				}
			}
			return nextPoints;
		}
	}
}
