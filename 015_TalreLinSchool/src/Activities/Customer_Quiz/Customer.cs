/*
 * Drives a customer sprite rig. Public state fields for the body and both arms choose which sprite
 * renderers are shown, and Walk eases the customer sideways with a sine bob. Start applies every
 * state once. After that, Update re-applies a part only when its public field differs from the
 * copy saved at the last apply, so other code just assigns the fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TalreLin.School.Core.Valuables.Scripts;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Customer_Quiz {

	public class Customer : MonoBehaviour {

		public enum BodyState { A, B, C, D };
		public enum ArmLeftState { Normal, Paid, Hidden };
		public enum ArmRightState { Normal, Up };

		// BODY
		[SerializeField] private SpriteRenderer bodyA;
		[SerializeField] private SpriteRenderer bodyB;
		[SerializeField] private SpriteRenderer bodyC;
		[SerializeField] private SpriteRenderer bodyD;

		public AudioClip bodyClipA;
		public AudioClip bodyClipB;
		public AudioClip bodyClipC;
		public AudioClip bodyClipD;

		public BodyState bodyState;
		private BodyState bodyStateOld;

		// WALK
		[SerializeField] private float amplitude = 0.5f;
		[SerializeField] private float speed = 1f;

		// ARM_LEFT
		[SerializeField] private SpriteRenderer armLeft1;
		[SerializeField] private SpriteRenderer armLeft2;

		public ArmLeftState armLeftState;
		private ArmLeftState armLeftStateOld;

		// ARM_RIGHT
		[SerializeField] private SpriteRenderer armRight1;
		[SerializeField] private SpriteRenderer armRight2;

		public ArmRightState armRightState;
		private ArmRightState armRightStateOld;

		// CONTAINER
		[SerializeField] private Transform itemContainer;
		[SerializeField] private Transform itemContainer1;
		[SerializeField] private Transform itemContainer2;
		[SerializeField] private Transform moneyContainer;

		public Transform ItemContainer { get { return itemContainer; } }
		public Transform MoneyContainer { get { return moneyContainer; } }

		/// <summary>
		/// Forces a first refresh. The *Old fields start at each enum's first value, so a state
		/// already equal to that value would never count as changed in Update.
		/// </summary>
		public void Start() {
			UpdateBodyState();
			UpdateArmRightState();
			UpdateArmLeftState();
		}

		public void Update() {

			if(bodyState != bodyStateOld) { UpdateBodyState(); }
			if(armRightState != armRightStateOld) { UpdateArmRightState(); }
			if(armLeftState != armLeftStateOld) { UpdateArmLeftState(); }
		}

		private void UpdateBodyState() {

			bodyA.enabled = bodyState == BodyState.A;
			bodyB.enabled = bodyState == BodyState.B;
			bodyC.enabled = bodyState == BodyState.C;
			bodyD.enabled = bodyState == BodyState.D;

			bodyStateOld = bodyState;
		}

		private void UpdateArmRightState() {

			armRight1.enabled = armRightState == ArmRightState.Normal;
			armRight2.enabled = armRightState == ArmRightState.Up;

			// The item container jumps to the anchor for the current arm pose, so held items
			// follow the raised arm.
			if(armRightState == ArmRightState.Normal)
				itemContainer.position = itemContainer1.position;
			else
				itemContainer.position = itemContainer2.position;

			armRightStateOld = armRightState;
		}

		private void UpdateArmLeftState() {

			armLeft1.enabled = armLeftState == ArmLeftState.Normal;
			armLeft2.enabled = armLeftState == ArmLeftState.Paid;
			// Hidden switches off the whole parent object of armLeft1 rather than only its
			// sprites; any other state switches it back on.
			armLeft1.transform.parent.gameObject.SetActive(armLeftState != ArmLeftState.Hidden);

			armLeftStateOld = armLeftState;
		}

		public IEnumerator Walk(Vector3 from, Vector3 to, float duration, Ease ease) {

			var elapsed = 0f;

			// Only x is eased, from from.x to to.x. z stays at from.z and y is replaced by the
			// bob, so from.y, to.y and to.z have no effect.
			transform.localPosition = from;
			while(elapsed < duration) {
				elapsed += Time.deltaTime;

				var dirX = to.x - from.x;
				var x = Interpolation.Interpolate(from.x, from.x + dirX, elapsed, duration, ease);
				var z = from.z;

				// The bob stays within ±amplitude; with speed 1, one full cycle takes about 6.28
				// seconds of elapsed time.
				var y = amplitude * Mathf.Sin(speed * elapsed);

				transform.localPosition = new Vector3(x, y, z);

				yield return null;
			}
		}

		/// <summary>
		/// This only assigns the fields, and the sprites change on the next Update. Unity also
		/// calls a method named Reset in the editor when the component is reset.
		/// </summary>
		public void Reset() {
			armRightState = ArmRightState.Normal;
			armLeftState = ArmLeftState.Normal;
			bodyState = BodyState.A;
		}
	}
}
