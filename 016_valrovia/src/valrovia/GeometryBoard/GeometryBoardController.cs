/*
 * Routes pointer input (mouse on desktop, touches on Android and iOS) into drags on the geometry
 * board: spawning stickers or elastics from the drop menu, moving geo points or pivot handles, and
 * scaling a square board with two fingers or a Ctrl-drag. A press goes to OnInputTouchCollider,
 * which picks the object through SetCurrentDragObj; movement goes to OnDraggingObject; release
 * goes to OnDragEnd, whose LoseDraggableObjCoroutine commits the point through main and clears
 * draggingObj. While main.clearBoardCoroutine is set, no input is handled. selectedGeoPoint
 * outlives the drag, so the delete and fill buttons act on the last dragged point.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.GeometryBoard {

	public class GeometryBoardController : MonoBehaviour {

		#region variables
		[SerializeField] private SpawnerDropMenu spawnerDropMenu;

		private GeometryBoardMain main;
		private GeometryBoardUI uiScript;
		private GeometryBoardEffect boardEffect;

		/// <summary>
		/// Button whose item is being dragged. It is hidden while set, and further spawner clicks
		/// are ignored until the drop re-shows and clears it.
		/// </summary>
		private GeometrySpawnerButton selectedSpawnerBtn;
		/// <summary>
		/// Stays set after the drag ends so DeleteSelectedGeoPoint and FillSelectedElastic can act
		/// on it. Only UnselectGeoPoint clears it, when a different object starts dragging.
		/// </summary>
		private GeometryBoardGeoPoint selectedGeoPoint;
		private DraggableObject draggingObj;
		/// <summary>
		/// True from the start of a board scale or pivot drag until OnDragEnd. While it is true, no
		/// new drag can be picked up.
		/// </summary>
		private bool isChangingBoard;
		private Coroutine boardWaveCoroutine;
		#endregion variables

		private void Awake() {
			boardEffect = GetComponent<GeometryBoardEffect>();
			main = GetComponent<GeometryBoardMain>();
			uiScript = GetComponentInChildren<GeometryBoardUI>();
		}

		private void Start() {
			spawnerDropMenu.OnSpawnerClicked += OnSpawnerClicked;
		}

		private void OnDestroy() {
			spawnerDropMenu.OnSpawnerClicked -= OnSpawnerClicked;
		}

		private void OnSpawnerClicked(GeometrySpawnerButton spawner, UnityEngine.EventSystems.PointerEventData eventData) {
			if(selectedSpawnerBtn != null)
				return;
			switch(spawner.spawnerType) {
				case GeoPointTypes.Sticker:
					StickerPoint sPoint = main.CreateStickerPoint(spawner.color, spawner.sprite, false);
					SetCurrentDragObj(sPoint, 0);
					break;
				case GeoPointTypes.Elastic:
					// Returning here leaves the button visible and selectedSpawnerBtn null, so the
					// click has no effect.
					if(main.IsCenterMapMode())
						return;
					ElasticPoint ePoint = CreateNewElastic(0, spawner);
					SetCurrentDragObj(ePoint, 0); 
					break;
			}
			selectedSpawnerBtn = spawner;
			spawner.SetActive(false);
		}

		private void Update() {
			if(main.clearBoardCoroutine != null)
				return;
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				TouchController();
			else
				MouseController();
		}

		private void MouseController() {
			Vector3 mousePos3D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(mousePos3D, Vector2.zero, 0f);
			if(Input.GetMouseButtonDown(0)) {
				// A Ctrl+click on any collider of a square board starts scaling and drops whatever
				// was being dragged.
				if(main.currentBoard is GeometryBoardSquare && Input.GetKey(KeyCode.LeftControl) && hit.collider != null) {
					isChangingBoard = true;
					StartCoroutine(LoseDraggableObjCoroutine());
					main.StartChangingBoard();
				}
				OnInputTouchCollider(hit.collider, 0, mousePos3D);
			}

			if(Input.GetMouseButton(0)) {
				if(Input.GetKey(KeyCode.LeftControl) && isChangingBoard) {
					// Scaling gets a fixed first point and the current mouse position in screen
					// coordinates. The touch path passes both finger positions instead.
					ScalingBoard(new Vector2(-10000, -10000), Input.mousePosition);
				}
				OnDraggingObject(0, mousePos3D);
			}

			if(Input.GetMouseButtonUp(0)) {
				OnDragEnd();
			}
		}

		private void TouchController() {
			if(Input.touchCount < 1)
				return;
			for(int i = 0; i < Input.touchCount; i++) {
				var touch = Input.GetTouch(i);
				Vector3 pos3D = Camera.main.ScreenToWorldPoint(touch.position);
				RaycastHit2D hit = Physics2D.Raycast(pos3D, Vector2.zero);
				// With two or more fingers, each touch that hits a collider on a square board
				// drives scaling. ScalingBoard always reads touches 0 and 1, whichever touch i
				// triggered it.
				if(Input.touchCount > 1) {
					if(!(main.currentBoard is GeometryBoardSquare))
						continue;
					if(hit.collider == null)
						continue;
					switch(Input.GetTouch(i).phase) {
						case TouchPhase.Began:
							StartCoroutine(LoseDraggableObjCoroutine());
							main.StartChangingBoard();
							isChangingBoard = true;
							break;
						case TouchPhase.Moved:
						case TouchPhase.Stationary:
							ScalingBoard(Input.GetTouch(0).position, Input.GetTouch(1).position);
							break;
						case TouchPhase.Ended:
							OnDragEnd();
							break;
					}
					// Multi-touch never falls through to the single-finger drag handling below.
					continue;
				}
				switch(touch.phase) {
					case TouchPhase.Began:
						OnInputTouchCollider(hit.collider, touch.fingerId, pos3D);
						// Began also moves the new object, so it snaps under the finger in the
						// same frame.
						OnDraggingObject(touch.fingerId, pos3D);
						break;
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
						OnDraggingObject(touch.fingerId, pos3D);
						break;
					case TouchPhase.Ended:
						OnDragEnd();
						break;
				}
			}
		}

		private void ScalingBoard(Vector2 pos0, Vector2 pos1) {
			(main.currentBoard as GeometryBoardSquare).Scaling(pos0, pos1);
		}

		private void OnInputTouchCollider(Collider2D collider, int id, Vector2 hitedPos) {
			if(collider == null)
				return;

			// Any hit outside a drop menu closes every drop menu, even while a drag is running.
			if(collider.GetComponentInParent<GeometryBoardDropMenu>() == null) {
				uiScript.HideAllDropMenus();
			}

			if(isChangingBoard || draggingObj != null)
				return;

			//draging pivot
			if(collider.GetComponent<GeometryBoardPivotObject>() != null && collider.GetComponentInParent<GeometryBoardPivot>() != null && !main.IsCenterMapMode()) {
				collider.GetComponentInParent<GeometryBoardPivot>().SetDragPivot(collider.GetComponent<GeometryBoardPivotObject>(), hitedPos);
				SetCurrentDragObj(collider.GetComponent<GeometryBoardPivotObject>(), id);
			}

			//dragging geometry points
			if(collider.GetComponent<GeometryBoardGeoPoint>() != null) {
				GeometryBoardGeoPoint gPoint = collider.GetComponent<GeometryBoardGeoPoint>();
				if(gPoint is ElasticPoint) {
					ElasticPoint ePoint = gPoint as ElasticPoint;
					// When the touched point's elastic has fewer than two points, a new point is
					// created on it and dragged instead of the touched one.
					if(ePoint.CurrentElastic.GetPointList().Count < 2) {
						ePoint = main.CreateElasticPoint(ePoint.CurrentElastic, null);
					}
					SetCurrentDragObj(ePoint, id);
				} else {
					SetCurrentDragObj(gPoint as StickerPoint, id);
				}
			} else if(collider.transform.parent.parent.GetComponent<GeometryBoardElastic>() != null) {
				ElasticPoint nEPoint = main.CreateElasticPoint(collider.transform.parent.parent.GetComponent<GeometryBoardElastic>(), collider.transform);
				SetCurrentDragObj(nEPoint, id);
			}

			// The timer restarts on every press. After 0.15 s the board ripples only if the hit
			// was the board itself and no board change began, so a press that turns into a scale
			// gesture makes no wave.
			if(boardWaveCoroutine != null)
				StopCoroutine(boardWaveCoroutine);
			boardWaveCoroutine = StartCoroutine(BoardWaveCoroutine(collider));
		}

		private System.Collections.IEnumerator BoardWaveCoroutine(Collider2D collider) {
			yield return new WaitForSeconds(0.15f);
			if(collider != null && collider.GetComponent<GeometryBoardBase>() != null) {
				if(!isChangingBoard)
					boardEffect.BoardWave();
			}
			boardWaveCoroutine = null;
		}

		public void SetCurrentDragObj(DraggableObject obj, int id) {
			// Picking is refused during a board change, so isChangingBoard must be cleared by
			// OnDragEnd first.
			if(isChangingBoard)
				return;
			draggingObj = obj;
			draggingObj.SetFingerId(id);

			// Must run after draggingObj is assigned, because it compares the old selection with
			// the new object.
			UnselectGeoPoint();
			if(draggingObj is GeometryBoardGeoPoint) {
				selectedGeoPoint = draggingObj as GeometryBoardGeoPoint;
				selectedGeoPoint.SetDragging(true);
				// Pivot colliders stay off for the whole point drag. LoseDraggableObjCoroutine
				// turns them back on.
				ActiveBoardPivotCol(false);
				uiScript.SetBtnDeleteEnabled(true);
				if(selectedGeoPoint is ElasticPoint) {
					uiScript.SetBtnFillEnabled(true);
					GeometryBoardElastic elastic = (selectedGeoPoint as ElasticPoint).CurrentElastic;
					elastic.SetSelected(true);
					elastic.transform.SetAsLastSibling();
					return;
				} else {
					selectedGeoPoint.SetSelected(true);
					selectedGeoPoint.transform.SetAsLastSibling();
				}
			} else {
				// A pivot drag counts as a board change and locks out other drags until release.
				if(draggingObj.GetComponentInParent<GeometryBoardPivot>() != null) {
					isChangingBoard = true;
					main.StartChangingBoard();
				}
			}
		}

		private void OnDraggingObject(int fingerId, Vector2 pos) {
			// Local copy, so the checks and the moves below use one reference even if draggingObj
			// is cleared meanwhile.
			DraggableObject _draggingObj = draggingObj;
			if(_draggingObj == null)
				return;
			if(_draggingObj is GeometryBoardGeoPoint) {
				// Keeps the existing z, so only x and y follow the pointer.
				_draggingObj.transform.position = new Vector3(pos.x, pos.y, _draggingObj.transform.position.z);

				//change the position of elasticPoint and elastic mesh at the same time
				if(_draggingObj is ElasticPoint) {
					(_draggingObj as ElasticPoint).CurrentElastic.SetupLines();
				}
			} else if(_draggingObj is GeometryBoardPivotObject) {
				_draggingObj.GetComponentInParent<GeometryBoardPivot>().OnDragging(pos);
			}
		}

		private ElasticPoint CreateNewElastic(int id, GeometrySpawnerButton spawner) {
			var elasticScript = main.CreateElastic(spawner.color, false);
			return main.CreateElasticPoint(elasticScript, null);
		}

		private void OnDragEnd() {
			if(isChangingBoard) {
				main.OnFinishChangeBoard();
				isChangingBoard = false;
			}
			StartCoroutine(LoseDraggableObjCoroutine());
		}

		/// <summary>
		/// Sets the finger id to -1. Only a geo point that was the selection is committed, through
		/// main.AdjustGeoPoint; a pivot drag just ends. draggingObj is cleared last, so a press
		/// during the 0.03 s wait is still blocked by the draggingObj check in
		/// OnInputTouchCollider.
		/// </summary>
		private System.Collections.IEnumerator LoseDraggableObjCoroutine() {
			if(draggingObj == null)
				yield break;
			DraggableObject _draggingObj = draggingObj;
			_draggingObj.SetFingerId(-1);

			if(_draggingObj == selectedGeoPoint) {
				if(_draggingObj is ElasticPoint) {
					GeometryBoardElastic elastic = (_draggingObj as ElasticPoint).CurrentElastic;
					if(elastic.GetPointList().Count < 2) {
						main.ResetElasticParent(elastic);
					}
					bool pointRemoved = main.AdjustGeoPoint(_draggingObj as ElasticPoint);
					yield return new WaitForSeconds(0.03f);
					// If AdjustGeoPoint removed the point, the elastic is only deselected.
					// Otherwise it is pushed to z -20 and finished.
					if(pointRemoved) {
						elastic.SetSelected(false);
					} else {
						elastic.transform.localPosition = new Vector3(0, 0, -20f);
						elastic.DragFinish();
					}
				} else if(_draggingObj is StickerPoint) {
					StickerPoint sPoint = _draggingObj as StickerPoint;
					main.ResetStickerParent(sPoint);
					main.AdjustGeoPoint(sPoint);
					sPoint.transform.localPosition = new Vector3(sPoint.transform.localPosition.x, sPoint.transform.localPosition.y, -20f);
				}
				selectedGeoPoint.SetDragging(false);
				// This ends the spawn flow: the hidden spawner button comes back and new spawns
				// are accepted.
				if(selectedSpawnerBtn != null) {
					selectedSpawnerBtn.SetActive(true);
					selectedSpawnerBtn = null;
				}
			} else {
				if(_draggingObj.GetComponentInParent<GeometryBoardPivot>() != null) {
					_draggingObj.GetComponentInParent<GeometryBoardPivot>().OnDragEnd();
				}
			}
			draggingObj = null;
			ActiveBoardPivotCol(true);
		}

		public void FillSelectedElastic() {
			// Does nothing unless the selection is an elastic point.
			if(!(selectedGeoPoint is ElasticPoint))
				return;
			(selectedGeoPoint as ElasticPoint).CurrentElastic.AutoFillGeoMesh();
		}

		private void UnselectGeoPoint() {
			// The selection is kept when the new drag object is the same point, or another point
			// of the same elastic. Otherwise the buttons are disabled and z is reset to 0; a
			// selected elastic or sticker sits at -20 after a drop.
			if( selectedGeoPoint == null
				|| selectedGeoPoint == draggingObj
				|| (selectedGeoPoint is ElasticPoint && (selectedGeoPoint as ElasticPoint).HasSameParent(draggingObj)))
				return;
			uiScript.SetBtnDeleteEnabled(false);
			uiScript.SetBtnFillEnabled(false);
			if(selectedGeoPoint is ElasticPoint) {
				GeometryBoardElastic elastic = (selectedGeoPoint as ElasticPoint).CurrentElastic;
				elastic.SetSelected(false);
				elastic.transform.localPosition = Vector3.zero;
			} else {
				selectedGeoPoint.SetSelected(false);
				Vector3 lcStick = selectedGeoPoint.transform.localPosition;
				selectedGeoPoint.transform.localPosition = new Vector3(lcStick.x, lcStick.y, 0);
			}
			selectedGeoPoint = null;
		}

		public void DeleteSelectedGeoPoint() {
			// The selection field is not cleared here.
			if(selectedGeoPoint == null)
				return;
			if(selectedGeoPoint is ElasticPoint) {
				main.DeleteAElastic((selectedGeoPoint as ElasticPoint).CurrentElastic);
			} else if(selectedGeoPoint is StickerPoint) {
				main.DeleteAGeoPoint(selectedGeoPoint as StickerPoint);
			}
		}

		private void ActiveBoardPivotCol(bool active) {
			// Only square boards have a pivot. An inactive pivot object is left as it is.
			if(!(main.currentBoard is GeometryBoardSquare))
				return;
			GeometryBoardPivot pivotScript = (main.currentBoard as GeometryBoardSquare).PivotScirpt;
			if(!pivotScript.gameObject.activeSelf)
				return;
			pivotScript.ActiveColliders(active);
		}
	}
}
