/*
 * Stacks numbers in depth by their order in the numbers model. Each frame the n-th live number
 * gets z = n * numberZOffset unless it is animating, and the dragged number is held at
 * numberZDrag. Starting a drag on one digit disables dragging on that number's other digits.
 * Releasing moves the number to the front of the model, so it takes z = 0 on the next frame.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.Osmose_Sandbox.Systems {
	public class OsmoNumberPositionSystem : EntitySystem {

		[SerializeField] private float numberZOffset 	= -1.0f;
		[SerializeField] private float numberZDrag 		= -1.0f;

		[Enject]
		EntityModel<OsmoNumber> numbers;

		[Header("Parameters")]
		[SerializeField]
		private Transform container;

		[Header("Debug")]
		[SerializeField]
		OsmoNumber drag;

		public override void Start() {
			base.Start();

			numbers.OnEntityAdded 		+= OnNumberAdded;
			numbers.OnEntityRemoved 	+= OnNumberRemoved;
		}


		public void Update() {
			int i = 0;

			// i counts every live number, dragged and animating ones included. With offset -1, the
			// third live number sits at z = -2.
			foreach(OsmoNumber n in numbers) {
				if(n) {
					ConfigureDrag(n);

					if(n != drag && !n.Animating) {
						// y position on z
						Vector3 pos = n.transform.position;
						pos.z 		= i * numberZOffset;

						n.transform.position = pos;

					} else if(n == drag) {
						Vector3 pos = n.transform.position;
						pos.z 		= numberZDrag;

						n.transform.position = pos;
					}
					i++;
				}
			}
		}


		private void OnNumberAdded(OsmoNumber n) {
			// Each added number is reparented under container.
			n.transform.SetParent(container);
			n.DigitDragStart 	+= OnNumberDragStart;
			n.DigitDragEnd 		+= OnNumberDragEnd;
			n.ValueChange 		+= OnNumberValueChanged;
		}


		private void OnNumberRemoved(OsmoNumber n) {
		}


		private void OnNumberDragStart(OsmoNumber n, OsmoDigit d) {
			// Drag tracking runs only while enabled, but OnNumberDragEnd always re-enables the
			// sibling digits.
			if(enabled) {
				drag = n;

				foreach(OsmoDigit digit in n.Digits) {
					if(digit != d) {
						digit.Draggable.enabled = false;
					}
				}
			}
		}


		private void OnNumberDragEnd(OsmoNumber n, OsmoDigit d) {
			foreach(OsmoDigit digit in n.Digits) {
				if(digit != d) {
					digit.Draggable.enabled = true;
				}
			}
			drag = null;

			// Put this number on top of the evaluation stack
			numbers.Remove(n);
			numbers.Insert(0, n);
		}


		private void OnNumberValueChanged(OsmoNumber n) {
			ConfigureDrag(n);
		}


		/// <summary>
		/// Runs every frame and on value changes, so digits created later still get the all-axis
		/// drag and the same z used for the dragged number.
		/// </summary>
		private void ConfigureDrag(OsmoNumber n) {
			foreach(OsmoDigit digit in n.Digits) {
				digit.Draggable.m_DragAxis 	= Vector3.one;
				digit.Draggable.m_Z 			= numberZDrag;
			}
		}


		/// <summary>
		/// Draws a sphere at each number's stacked target depth, using the same counting as Update.
		/// </summary>
		private void OnDrawGizmos() {
			int i = 0;

			if(numbers != null) {
				foreach(OsmoNumber n in numbers) {
					if(n) {
						// y position on z
						Vector3 pos = n.transform.position;
						pos.z = i * numberZOffset;

						Gizmos.DrawSphere(pos, 0.15f);

						i++;
					}
				}
			}
		}
	}
}
