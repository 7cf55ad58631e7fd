/*
 * Moves pancakes and brooms around the scene under mouse or touch control. Each frame Update reads
 * the input: a press picks up a pancake or broom into dragObjects, a hold appends pointer
 * positions to that entry's dragPosList, and a release drops it. A press on a Pancake_Vomit
 * triggers its Explose instead. FixedUpdate then eases every held object toward its latest pointer
 * position, but only while main.gameStart is set. On release, the spread of the recorded positions
 * becomes the throw force applied to a dropped pancake stack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.MultWario;
using Zenject;

namespace VALROVIA.MultWario.Pancake
{
	public class Pancake_MyController : MonoBehaviour
	{
		#region Private Variables

		/// <summary>
		/// Scene game manager, looked up once in Awake; supplies gameStart and isCustomerEating.
		/// </summary>
		private Pancake main;
		/// <summary>
		/// One entry per held object, matched to its pointer by fingerId; the mouse always uses id
		/// 0.
		/// </summary>
		private List<DragObject2D> dragObjects = new List<DragObject2D>();

		#endregion

		#region Inspector Variables

		/// <summary>
		/// Maximum travel in world units per second while following the pointer.
		/// </summary>
		[SerializeField] private float dragObjSpeed = 60f;

		#endregion

		private void Awake()
		{
			main = FindObjectOfType<Pancake>();
		}

		private void Update()
		{
			#region My Controller

			{
				// Mobile players use multi-touch; every other platform falls back to the single
				// left mouse button.
				if(
					Application.platform == RuntimePlatform.IPhonePlayer ||
					Application.platform == RuntimePlatform.Android)
				{
					TouchController();
				}
				else
				{
					MouseController();

				}
			}

			#endregion
		}

		/// <summary>
		/// Entries whose object was destroyed while held are pruned first, so the movement loop
		/// below never touches a dead reference.
		/// </summary>
		private void FixedUpdate()
		{
			#region Remove dragObject

			// Remove null object
			var nulls = dragObjects.Where(d => d.dragObject == null).ToList();
			if (nulls != null && nulls.Count > 0)
			{
				foreach (var n in nulls)
				{
					dragObjects.Remove(n);
				}
			}

			#endregion Remove dragObject

			// Gameの進行にパンケーキは使用されないので、ゲーム開始時以外は終了
			if (!main.gameStart) return;

			#region Drag Move

			// Target = newest pointer position + grab offset, with a frozen axis keeping its
			// current value; e.g. speed 60 with a 0.02 s step moves at most 1.2 units per call.
			if (dragObjects.Count > 0)
			{
				#region Single

				foreach (var data in dragObjects)
				{
					var dragObj = data.dragObject;
					var dragPos = data.dragPosList[data.dragPosList.Count - 1];
					var posX = data.constraints == DragObject2D.Constraints.FreezeX ? dragObj.transform.position.x : dragPos.x + data.offset.x;
					var posY = data.constraints == DragObject2D.Constraints.FreezeY ? dragObj.transform.position.y : dragPos.y + data.offset.y;

					//* ドラッグ中は存在する指の位置にドラッグしているオブジェクトを移動
					dragObj.transform.position = Vector2.MoveTowards(dragObj.transform.position, new Vector2(posX, posY), dragObjSpeed * Time.deltaTime);
				}


				#endregion
			}

			#endregion

		}


		#region Controller

		private void MouseController()
		{
			// A zero-direction raycast only reports the collider lying under the pointer.
			var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			var hit = Physics2D.Raycast(mousePos, Vector2.zero);

			// OnMouseDown
			// cf. MouseDown => GetMouseButtonDown
			if (Input.GetMouseButtonDown(0))
			{
				if (hit.collider != null)
				{
					if (hit.transform.GetComponent<Pancake_Vomit>() != null)
					{
						hit.transform.GetComponent<Pancake_Vomit>().Explose();
					}
					else
					{
						PickObject(hit.collider.gameObject, mousePos, 0);
					}
				}
			}

			// OnMouseDrag
			// cf. MouseDrag => GetMouseButton
			if (Input.GetMouseButton(0))
			{
				if (dragObjects.Count > 0)
				{
					// Only the first held entry is fed, because the mouse can hold one object at a
					// time.
					var data = dragObjects[0];
					// Keeps the history at most 11 points: at 11 the oldest is dropped before the
					// new one is added.
					if (data.dragPosList.Count > 10)
					{
						data.dragPosList.RemoveAt(0);
					}
					data.dragPosList.Add(mousePos);
				}
			}

			// OnMouseUp
			// cf. MouseUp => GetMouseButtonUp
			if (Input.GetMouseButtonUp(0))
			{
				// Uses finger id 0 to match the entry PickObject created for the mouse.
				DropDragObject(0);
			}

		}

		private void TouchController()
		{

			#region My Controller

			// Each touch is handled on its own, so several fingers can hold separate objects at
			// once.
			if (0 < Input.touchCount)
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					var touch = Input.GetTouch(i);
					var touchPos = Camera.main.ScreenToWorldPoint(touch.position);
					var hit = Physics2D.Raycast(touchPos, Vector2.zero);

					switch (touch.phase)
					{
						case TouchPhase.Began:
						{
							if (hit.collider != null)
							{
								if (hit.transform.GetComponent<Pancake_Vomit>() != null)
								{
									hit.transform.GetComponent<Pancake_Vomit>().Explose();
								}
								else
								{
									var dragData = PickObject(hit.collider.gameObject, touchPos, touch.fingerId);
									if (dragData != null)
									{
										// Seeds the history at the grab point, so a quick flick
										// still has a first point for GetSwipeForce.
										dragData.dragPosList.Add(touchPos);
									}
								}
							}

							break;
						}

						case TouchPhase.Moved:
						case TouchPhase.Stationary:
						{

							// Only fingers that actually picked something up have an entry; other
							// moving fingers are ignored.
							var dragData = getDragObject(touch.fingerId);
							if (dragData != null)
							{
								if (dragData.dragPosList.Count > 10)
								{
									dragData.dragPosList.RemoveAt(0);
								}

								dragData.dragPosList.Add(touchPos);
							}

							break;
						}

						case TouchPhase.Ended:
						case TouchPhase.Canceled:
						{
							// Cancelled touches are dropped exactly like lifted ones, so nothing
							// stays stuck to a lost finger.
							DropDragObject(touch.fingerId);
							break;
						}
					}
				}
			}

			#endregion
		}

		// Ray has hit object
		private DragObject2D PickObject(GameObject target, Vector2 worldPoint, int id)
		{
			// object is not pancake or broom
			if (target.GetComponent<Pancake_Pancake>() == null && target.GetComponent<Pancake_Broom>() == null)
			{
				return null;
			}

			// Pancakes are refused while another pancake is already held or while the customer is
			// eating; brooms are always accepted.
			if (target.GetComponent<Pancake_Pancake>() != null)
			{
				// avoid hold multiple pancake
				if (dragObjects.Any(d => d.dragObject.GetComponent<Pancake_Pancake>() != null) || main.isCustomerEating)
				{
					return null;
				}
			}


			MultWario_SoundManager.PlaySoundInTarget(gameObject, MultWario_SoundManager.Sources.Au_Click);


			// Keeps the grab point relative to the object; e.g. object at (2,1) grabbed at (1.5,1)
			// gives offset (0.5,0), so it doesn't jump to centre on the pointer.
			var offset = new Vector2(target.transform.position.x - worldPoint.x, target.transform.position.y - worldPoint.y);

			var data = new DragObject2D()
			{
				dragObject = target,
				fingerId = id,
				offset = offset
			};

			if (target.GetComponent<Pancake_Pancake>() != null)
			{
				target.GetComponent<Pancake_Pancake>().SelectPancake();
			}
			
			if (target.GetComponent<Pancake_Broom>() != null)
			{
				target.GetComponent<Pancake_Broom>().CatchDropBroom(true);
			}

			// Registered only after SelectPancake or CatchDropBroom has run on the target.
			dragObjects.Add(data);

			return data;
		}

		private void DropDragObject(int id)
		{
			// Returns quietly when this pointer holds nothing, e.g. a release after a tap on empty
			// space.
			var dragData = dragObjects.Where(d => d.fingerId == id).FirstOrDefault();
			if (dragData == null)
			{
				return;
			}

			var obj = dragData.dragObject;
			if (obj.GetComponent<Pancake_Pancake>() != null)
			{
				// Includes the dropped pancake itself plus any pancakes SelectPancake parented to
				// it.
				var childPancakeRb = obj.GetComponentsInChildren<Rigidbody2D>();

				// Every tagged pancake is reset, not just the dropped stack, and ResetPancake
				// itself skips those resting on a balance.
				GameObject[] pancakes = GameObject.FindGameObjectsWithTag("pancake_pancake");

				foreach (var p in pancakes)
				{
					p.GetComponent<Pancake_Pancake>().ResetPancake(false);
				}

				foreach (var c in childPancakeRb)
				{
					// Each piece gets 70–100% of the swipe force, so a thrown stack spreads apart.
					var randomForce = Random.Range(0.7f, 1f);
					//* Set Drop Vector
					c.AddForce(GetSwipeForce(obj) * randomForce);
				}

			}

			if (obj.GetComponent<Pancake_Broom>() != null)
			{
				obj.GetComponent<Pancake_Broom>().CatchDropBroom(false);
			}

			// Removal comes last because GetSwipeForce above finds the drag history through this
			// list.
			dragObjects.Remove(dragData);

		}


		#endregion

		#region Other

		/// <summary>
		/// True while any pointer is holding a pancake or broom.
		/// </summary>
		public bool HasObjectInHand()
		{
			return dragObjects.Count > 0;
		}

		public DragObject2D getDragObject(GameObject o)
		{
			return dragObjects.Where(d => d.dragObject == o).FirstOrDefault();
		}

		public DragObject2D getDragObject(int fingerId)
		{
			return dragObjects.Where(d => d.fingerId == fingerId).FirstOrDefault();
		}

		#endregion

		#region My Controller

		// Get Direction & Force
		public Vector2 GetSwipeForce(GameObject target)
		{
			// Zero when the object isn't held or has fewer than two recorded points.
			var drag = dragObjects.Where(d => d.dragObject == target).FirstOrDefault();

			if (drag == null)
			{
				Debug.LogWarning("Cannot find drag object");
				return Vector2.zero;
			}

			var list = drag.dragPosList;
			if (list.Count < 2)
			{
				return Vector2.zero;
			}
			else
			{
				var p1 = list[0];

				var p2 = list[list.Count - 1];
				// Net movement across the stored history, scaled by 70; e.g. from (0,0) to
				// (0.5,0.2) gives (35,14).
				return (p2 - p1) * 70f;
			}
		}

		#endregion
	}
}
