/*
 * Manages a geometry board on which the user places elastics (shapes made of elastic points) and
 * sticker points, and keeps every placed point in one shared list, inBoardGeoPoints. Awake gathers
 * the sibling components and the UI, and Start builds a default 5×5 square board. Points are
 * created from injected prefabs through the Zenject container and registered in the list. When a
 * point is dropped, it is snapped to the nearest board point, or deleted if it lands too far away.
 * Board state is written to GeometryBoardData for saving and comparison, and can be rebuilt from
 * it by a coroutine that first clears the board and then recreates every point.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.GeometryBoard
{
	public class GeometryBoardMain : MonoBehaviour
	{
		/// <summary>
		/// Optional injection; CreateElastic, CreateElasticPoint and CreateStickerPoint read their
		/// prefabs from it.
		/// </summary>
		[InjectOptional]
		Settings settings;
		[Inject]
		DiContainer injector;

		/// <summary>
		/// The single active board, chosen from myBoards by its boardyType; switching boards
		/// deactivates the previous one first.
		/// </summary>
		public GeometryBoardBase currentBoard { get; private set; }
		public bool showGeoInfo { get; private set; }

		GeometryBoardUI uiScript;
		GeometryBoardEffect boardEffect;
		GeometryBoardController controller;
		[SerializeField]
		GeometryBoardBase[] myBoards;
		BoardyTypes selectedBoardType;
		/// <summary>
		/// Remembered between calls: SetupBoard only overwrites a size when the new value is
		/// positive.
		/// </summary>
		int boardSize0, boardSize1;
		/// <summary>
		/// Every elastic point and sticker point created here. Elastics themselves are not stored;
		/// FindElastics reaches them through their points. Unity's == reports destroyed objects as
		/// null, so RemoveAll(x =&gt; x == null) prunes entries whose objects were destroyed
		/// elsewhere.
		/// </summary>
		List<GeometryBoardGeoPoint> inBoardGeoPoints;
		[SerializeField]
		Transform geoPointDefaultParent, geoPointSpawnerParent;
        bool isShowGrid, isShowCoordinate;
        [SerializeField]
        float alignBoardDuration = 0.15f;

        /// <summary>
        /// Kept so that a new SetGeoBoardData call can stop a restore that is still running.
        /// </summary>
        Coroutine setupGeoPointCoroutine;

		void Awake()
		{
			inBoardGeoPoints = new List<GeometryBoardGeoPoint>();
			boardEffect = GetComponent<GeometryBoardEffect>();
			controller = GetComponent<GeometryBoardController>();
			uiScript = FindObjectOfType<GeometryBoardUI>();
		}
		void Start()
		{
			SetupBoard(BoardyTypes.Square, 5, 5);
		}

        /// <summary>
        /// Sizes passed as zero or negative keep the previous ones; for example, SetupBoard(type,
        /// 0, 7) after a 5×5 board gives 5×7. If either size ends below 2, the board is activated
        /// and a clear is started, but it is neither initialised nor given a new board effect.
        /// </summary>
        public void SetupBoard(BoardyTypes type, int _size0, int _size1)
        {
			if (currentBoard != null)
			{
				currentBoard.gameObject.SetActive(false);
			}

			selectedBoardType = type;

			if (_size0 > 0)
			{
				boardSize0 = _size0;
			}
			if (_size1 > 0)
			{
				boardSize1 = _size1;
			}
			// Picks the first serialized board whose type matches.
			currentBoard = myBoards.Where(b => b.boardyType == selectedBoardType).FirstOrDefault();
			currentBoard.gameObject.SetActive(true);

			// Only starts the clear coroutine, so the old elastics and stickers disappear over the
			// next frames, after InitBoard below has already run.
			ClearBoard();
			if (boardSize0 < 2 || boardSize1 < 2)
			{
				return;
			}

			currentBoard.InitBoard(boardSize0, boardSize1);

			// Only true flags are pushed, so a fresh board shows the grid and coordinates the user
			// had switched on.
			if (isShowGrid)
			{
				currentBoard.ShowHideGrid(isShowGrid);
			}
			if (isShowCoordinate)
			{
				currentBoard.ShowHideCoordGrid(isShowCoordinate);
			}
			InitBoardEffect();
		}

		public void ShowGeoInfo(bool show)
		{
			// Skips the loop when nothing changes. Otherwise the flag is stored before each point
			// is told to refresh.
			if (showGeoInfo == show)
			{
				return;
			}

			showGeoInfo = show;
			foreach (var point in inBoardGeoPoints)
			{
				point.SetShowGeoInfo();
			}
		}

		public void ShowBoardGrid(bool show)
        {
			isShowGrid = show;
			currentBoard.ShowHideGrid(isShowGrid);
        }

		public void ShowBoardCoordinates(bool show)
		{
			isShowCoordinate = show;
			currentBoard.ShowHideCoordGrid(isShowCoordinate);
		}

		public Coroutine clearBoardCoroutine { get; private set; }
		/// <summary>
		/// While a clear is running, further calls are ignored and the menu is not reset again.
		/// </summary>
		public void ClearBoard()
		{
			if (clearBoardCoroutine != null)
			{
				return;
			}

			uiScript.ResetMenu();
			clearBoardCoroutine = StartCoroutine(ClearBoardCorou());
		}
		IEnumerator ClearBoardCorou()
		{
			// Yields first, so an empty board does not end the clear inside StartCoroutine, before
			// ClearBoard stores the coroutine (which would then stay set and block all input).
			yield return null;
			// Elastics are removed first, then stickers, one every 0.03 s: 3 elastics and 2
			// stickers take about 0.15 s after the first frame. Elastic points are not destroyed
			// one by one here; they are parented under their elastic.
			var eList = FindElastics();
			foreach (var e in eList)
			{
				e.DestroyThis();
				yield return new WaitForSeconds(.03f);
			}

			var spList = inBoardGeoPoints.Where(p => p is StickerPoint).ToArray();
			foreach (var p in spList)
			{
				// A sticker may already have been destroyed during the waits, so destroyed ones
				// are skipped.
				if (p != null)
				{
					p.DestroyPoint();
				}
				yield return new WaitForSeconds(.03f);
			}
			// Emptied only at the end, which also drops the elastic points that were never
			// destroyed individually.
			inBoardGeoPoints.Clear();

            clearBoardCoroutine = null;
		}

		public void DeleteAElastic(GeometryBoardElastic _elastic)
		{
			if (_elastic == null)
			{
				return;
			}

			// The points are removed from tracking before the elastic goes, so later clears and
			// data snapshots no longer see them.
			foreach (var p in _elastic.GetPointList())
			{
				if (inBoardGeoPoints.Contains(p))
				{
					inBoardGeoPoints.Remove(p);
				}
			}
			_elastic.DestroyThis();
			uiScript.ResetMenu();
		}
		public void DeleteAGeoPoint(GeometryBoardGeoPoint point)
		{
			if (point == null)
			{
				return;
			}

			if (inBoardGeoPoints.Contains(point))
			{
				inBoardGeoPoints.Remove(point);
			}

			point.DestroyPoint();
			uiScript.ResetMenu();
		}

		public GeometryBoardElastic CreateElastic(Color color, bool setToDefaultParent = true)
		{
			// Instantiated through the container so the prefab's injections are resolved.
			// SetParent with false keeps the prefab's local layout, and last sibling puts the
			// elastic after its siblings in UI order. Pass false to place it under the spawner
			// parent; ResetElasticParent moves it back later.
			var newElastic = injector.InstantiatePrefab(settings.elasticPrefab.gameObject).transform;
			newElastic.SetParent(setToDefaultParent ? geoPointDefaultParent : geoPointSpawnerParent, false);
			newElastic.SetAsLastSibling();
			var elasticScript = newElastic.GetComponent<GeometryBoardElastic>();
			elasticScript.Init(color);
			return elasticScript;
		}
		public ElasticPoint CreateElasticPoint(GeometryBoardElastic elastic, Transform targetCol)
		{
			// The point is parented under its elastic, takes the elastic's colour and is tracked
			// before AddPoint attaches it to the elastic. targetCol is null when points are
			// restored from data.
			var newObj = injector.InstantiatePrefab(settings.elasticPoint.gameObject);
			newObj.transform.SetParent(elastic.transform, false);
			var pointScript = newObj.GetComponent<ElasticPoint>();
			pointScript.Init(elastic, elastic.color);
			inBoardGeoPoints.Add(pointScript);
			elastic.AddPoint(pointScript, targetCol);

			return pointScript;
		}
		public void ResetElasticParent(GeometryBoardElastic elastic)
		{
			elastic.transform.SetParent(geoPointDefaultParent, false);
		}

		public StickerPoint CreateStickerPoint(Color color, Sprite sprite, bool setToDefaultParent = true)
		{
			var newObj = injector.InstantiatePrefab(settings.stickerPoint.gameObject);
			newObj.transform.SetParent(setToDefaultParent ? geoPointDefaultParent : geoPointSpawnerParent, false);
			var pointScript = newObj.GetComponent<StickerPoint>();
			pointScript.Init(color, sprite);
			inBoardGeoPoints.Add(pointScript);

			return pointScript;
		}
		public void ResetStickerParent(StickerPoint point)
		{
			point.transform.SetParent(geoPointDefaultParent, false);
		}

		/// <summary>
		/// Returns true when the point was deleted instead of snapped, so callers must not keep
		/// using it.
		/// </summary>
		public bool AdjustGeoPoint(GeometryBoardGeoPoint _point)
		{
			bool isDeleted = false;
			if (IsCenterMapMode())
			{
				isDeleted = AlignGeoPointToCenter(_point);
			}
			else
			{
				isDeleted = AlignGeoPointToPivot(_point);
			}
			return isDeleted;
		}
		bool AlignGeoPointToCenter(GeometryBoardGeoPoint _point)
		{
			// The cast is valid because AdjustGeoPoint calls this only when IsCenterMapMode has
			// confirmed a square board.
			var cpoint = (currentBoard as GeometryBoardSquare).GetClosestCenterPoint(_point.transform);
			var dis = Vector2.Distance(_point.transform.position, cpoint.transform.position);
			var boardyPointSize = _point.myCol.bounds.size.x;

			// The nearest centre point's touch animation is switched off whether the point is
			// snapped or deleted.
			cpoint.OnTouchAnimaiton(false);

			// The limit is 1.3 times the point's collider width; with a 40-unit collider, a point
			// more than 52 units from the nearest centre is deleted. Otherwise only x and y snap,
			// and z is kept.
			if (dis > boardyPointSize * 1.3f)
			{
				var _elasticPoint = _point as ElasticPoint;
				if (_elasticPoint != null && _elasticPoint.CurrentElastic != null)
				{
					_elasticPoint.CurrentElastic.RemovePoint(_elasticPoint);
				}
				uiScript.ResetMenu();
				DeleteAGeoPoint(_point);
				return true;
			}
			else
			{
				_point.transform.position
				= new Vector3(cpoint.transform.position.x, cpoint.transform.position.y, _point.transform.position.z);
				_point.SetCurrentBoardPoint(cpoint);
				return false;
			}
		}
		bool AlignGeoPointToPivot(GeometryBoardGeoPoint _point)
		{
			// Same rule as the centre version, but the target comes from the board's own
			// closest-point search.
			var destPoint = currentBoard.GetClosestBoardPoint(_point, true);

			var dis = Vector2.Distance(_point.transform.position, destPoint.transform.position);
			var boardyPointSize = _point.myCol.bounds.size.x;

			if (dis > boardyPointSize * 1.3f)
			{
				if (_point is ElasticPoint)
				{
					// check elastic
					ElasticPoint _elasticPoint = _point as ElasticPoint;
					var elastic = _elasticPoint.CurrentElastic;
					elastic.RemovePoint(_elasticPoint);
					// The menu is reset only when the elastic has no points left. The deletion
					// below resets it in any case.
					if (elastic == null || elastic.GetPointList().Count < 1)
					{
						uiScript.ResetMenu();
					}
				}
				DeleteAGeoPoint(_point);
				return true;
			}
			else
			{
				_point.transform.position
				= new Vector3(destPoint.transform.position.x, destPoint.transform.position.y, _point.transform.position.z);
				_point.SetCurrentBoardPoint(destPoint);
				return false;
			}
		}

		public void StartChangingBoard()
		{
			// Destroyed points are pruned first so none of them is called. Each remaining point
			// then starts adjusting with a zero value.
			inBoardGeoPoints.RemoveAll(x => x == null);
			foreach (var point in inBoardGeoPoints)
			{
				point.StartAutoAdjustCoordinate(true, 0f);
			}
		}
		public void OnFinishChangeBoard()
		{
			// Only square boards take part in re-alignment.
			if (!(currentBoard is GeometryBoardSquare))
			{
				return;
			}
			(currentBoard as GeometryBoardSquare).AutoAlignBoardPoints(alignBoardDuration);

			inBoardGeoPoints.RemoveAll(x => x == null);
			foreach (var point in inBoardGeoPoints)
			{
				// Points get alignBoardDuration + 0.1, which is 0.25 with the default 0.15, a
				// longer value than the board points' own alignment time.
				point.StartAutoAdjustCoordinate(true, alignBoardDuration + 0.1f);
			}
		}

		public bool IsCenterMapMode()
		{
			return currentBoard is GeometryBoardSquare
				&& (currentBoard as GeometryBoardSquare).mapMode == MapMode.Center;
		}
		/// <summary>
		/// Ignored on non-square boards. Otherwise the board is cleared and the mode is then
		/// switched over alignBoardDuration.
		/// </summary>
		public void ChangeMapMode(MapMode mode)
		{
			if (!(currentBoard is GeometryBoardSquare))
			{
				return;
			}

			ClearBoard();
			(currentBoard as GeometryBoardSquare).ChangeMapMode(mode, alignBoardDuration);
		}

		List<GeometryBoardElastic> FindElastics()
		{
			// Each elastic appears once, in the order its first point appears in the list.
			var elasticList = new List<GeometryBoardElastic>();
			foreach (var p in inBoardGeoPoints)
			{
				if (p is ElasticPoint)
				{
					var ePo = p as ElasticPoint;
					if (ePo.CurrentElastic != null && !elasticList.Contains(ePo.CurrentElastic))
					{
						elasticList.Add(ePo.CurrentElastic);
					}
				}
			}
			return elasticList;
		}

		/// <summary>
		/// Builds a fresh snapshot every call. For a square board, both sizes are replaced by
		/// coordRange, and the map mode and grid start coordinate are recorded. Elastics come
		/// before stickers.
		/// </summary>
		public GeometryBoardData GetGeoBoardDataFromBoard()
		{
			var data = new GeometryBoardData();
			data.boardSize0 = boardSize0;
			data.boardSize1 = boardSize1;
			data.boardType = selectedBoardType;

			if (currentBoard is GeometryBoardSquare)
			{
				var square = currentBoard as GeometryBoardSquare;
				data.boardSize0 = data.boardSize1 = square.coordRange;
				data.mapMode = square.mapMode;
				data.startCoordinate = new GeoCoordinate(square.startCoordX, square.startCoordY);
			}

			foreach (var e in FindElastics())
			{
				data.elasticDatas.Add(e.GetData());
			}
			var spList = inBoardGeoPoints.Where(p => p is StickerPoint).ToArray();
			for (int i = 0; i < spList.Length; i++)
			{
				var p = spList[i];
				data.stickerDatas.Add((p as StickerPoint).GetData());
			}

			return data;
		}

		public void SetGeoBoardData(GeometryBoardData data)
		{
			// A restore still in progress is stopped so two restores never run at once.
			if (setupGeoPointCoroutine != null)
			{
				StopCoroutine(setupGeoPointCoroutine);
			}

			// Square boards are switched directly instead of through SetupBoard. The range and
			// start coordinate are applied with zero duration, and ChangeMapMode then starts the
			// clear.
			if (data.boardType == BoardyTypes.Square)
			{
				if (!isShowCoordinate)
				{
					uiScript.OnToggleShowGrid(false);
				}
				currentBoard.gameObject.SetActive(false);

				selectedBoardType = data.boardType;

				currentBoard = myBoards.Where(b => b.boardyType == selectedBoardType).FirstOrDefault();
				currentBoard.gameObject.SetActive(true);
				(currentBoard as GeometryBoardSquare).ScaleCoordinateRange(data.boardSize0, 0f);
				(currentBoard as GeometryBoardSquare).SetGridStartCoordinate(data.startCoordinate.x, data.startCoordinate.y, 0f);
				InitBoardEffect();
				ChangeMapMode(data.mapMode);
			}
			else
			{
				// For other types, SetupBoard switches the board and begins the clear.
				SetupBoard(data.boardType, data.boardSize0, data.boardSize1);
			}

			setupGeoPointCoroutine = StartCoroutine(SetupGeoPointCorou(data));
		}
        void InitBoardEffect()
        {
			// Mirrors BoardPoints as a grid of RectTransforms of the same shape; empty board slots
			// stay null.
			var targetTarnsforms = new Transform[currentBoard.BoardPoints.GetLength(0), currentBoard.BoardPoints.GetLength(1)];
			for (int x = 0; x < currentBoard.BoardPoints.GetLength(0); x++)
			{
				for (int y = 0; y < currentBoard.BoardPoints.GetLength(1); y++)
				{
					targetTarnsforms[x, y] = currentBoard.BoardPoints[x, y] != null ? currentBoard.BoardPoints[x, y].RectTransform : null;
				}
			}

            boardEffect.Init(selectedBoardType, targetTarnsforms);
        }
        IEnumerator SetupGeoPointCorou(GeometryBoardData data)
        {
			// Runs ClearBoardCorou directly, bypassing the guard in ClearBoard, and waits until
			// every old point is gone before rebuilding.
			yield return StartCoroutine(ClearBoardCorou());

			// setup elastic
			foreach (var elasticData in data.elasticDatas)
			{
				var newElastic = CreateElastic(elasticData.color);
				newElastic.SetGeoMeshFill(elasticData.isFill);

				foreach (var c in elasticData.CoordList)
				{
					ElasticPoint ePo = null;
					GeometryBoardPointBase targetPoint = null;

					if (currentBoard is GeometryBoardSquare)
					{
						// On square boards, stored coordinates are shifted by 10 into array
						// indices; coordinate (-3, 2) reads BoardPoints[7, 12]. A coordinate whose
						// shifted index reaches past the grid gets no point at all.
						if (c.x + 10 < currentBoard.BoardPoints.GetLength(0) && c.y + 10 < currentBoard.BoardPoints.GetLength(1))
						{
							ePo = CreateElasticPoint(newElastic, null);
							var square = currentBoard as GeometryBoardSquare;
							targetPoint = square.BoardPoints[c.x + 10, c.y + 10];
							// In centre mode, points attach to the cell centres instead of the
							// grid crossings, using the same index.
							if (square.mapMode == MapMode.Center)
							{
								targetPoint = square.boardCenterPoints[c.x + 10, c.y + 10];
							}
						}
					}
					else if (c.x < currentBoard.BoardPoints.GetLength(0) && c.y < currentBoard.BoardPoints.GetLength(1))
					{
						ePo = CreateElasticPoint(newElastic, null);
						targetPoint = currentBoard.BoardPoints[c.x, c.y];
					}

					if (ePo != null)
					{
						// Only x and y are taken from the board point; the point keeps its own z.
						var targetPos = targetPoint.RectTransform.position;
						ePo.SetCurrentBoardPoint(targetPoint);
						ePo.transform.position
							= new Vector3(targetPos.x, targetPos.y, ePo.transform.position.z);
					}
				}

				// Lines are built once, after all of the elastic's points exist.
				newElastic.SetSelected(false);
				newElastic.SetupLines();
			}

			// setup stiker
			foreach (var stickerData in data.stickerDatas)
			{
				var c = stickerData.coordinate;
				StickerPoint sPo = null;
				GeometryBoardPointBase targetPoint = null;

				if (currentBoard is GeometryBoardSquare)
				{
					if (c.x + 10 < currentBoard.BoardPoints.GetLength(0) && c.y + 10 < currentBoard.BoardPoints.GetLength(1))
					{
						sPo = CreateStickerPoint(stickerData.color, stickerData.sprite);
						var square = currentBoard as GeometryBoardSquare;
						targetPoint = square.BoardPoints[c.x + 10, c.y + 10];
						if (square.mapMode == MapMode.Center)
						{
							targetPoint = square.boardCenterPoints[c.x + 10, c.y + 10];
						}
					}
				}
				else if (c.x < currentBoard.BoardPoints.GetLength(0) && c.y < currentBoard.BoardPoints.GetLength(1))
				{
					sPo = CreateStickerPoint(stickerData.color, stickerData.sprite);
					targetPoint = currentBoard.BoardPoints[c.x, c.y];
				}

				if (sPo != null)
				{
					var targetPos = targetPoint.RectTransform.position;
					sPo.SetCurrentBoardPoint(targetPoint);
					sPo.transform.position
						= new Vector3(targetPos.x, targetPos.y, sPo.transform.position.z);
				}
			}

            // Cleared at the end so the next SetGeoBoardData does not stop a finished coroutine.
            setupGeoPointCoroutine = null;
		}

        public bool CheckDataEqual(GeometryBoardData data)
        {
            // Each check below builds a new snapshot and leaves the comparison to
            // GeometryBoardData's own methods.
            var curData = GetGeoBoardDataFromBoard();
            return curData.Equals(data);
        }
		public bool CheckDataCoordEqual(GeometryBoardData data)
		{
			var curData = GetGeoBoardDataFromBoard();
			return curData.CoordEquals(data);
		}
		public bool CheckDataShapeEqual(GeometryBoardData data)
		{
			var curData = GetGeoBoardDataFromBoard();
			return curData.TypeEquals(data);
		}

		#region MovableCoords
		internal bool CheckDataMoveDataEqual(GeometryBoardData data)
		{
			var curData = GetGeoBoardDataFromBoard();
			return curData.MoveDataEquals(data);
		}
        #endregion


        [Serializable]
        public class Settings
        {
            public GeometryBoardElastic elasticPrefab;
            public ElasticPoint elasticPoint;
            public StickerPoint stickerPoint;
        }
    }
}
