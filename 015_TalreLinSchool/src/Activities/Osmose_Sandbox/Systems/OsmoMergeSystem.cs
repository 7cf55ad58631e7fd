/*
 * Turns dragging one number onto another into an animated column addition. While a digit is
 * dragged outside blob mode, each frame collects the digits of other numbers that overlap it. It
 * ranks them by distance and marks the nearest number as overNumber, which Update highlights only
 * when the choice changes. Releasing over a host starts the DoMerge coroutine, which moves the
 * guest below the host and adds column by column with carries. It then recomputes the host's value
 * and disables and destroys the guest. The merges list holds merges still in progress, so their
 * guests are excluded as targets and hosts get their tint and dragging back only when no merge
 * still uses them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Diagnostics;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using TalreLin.School.Core.Layouts;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Osmose_Sandbox.Systems {
	public class OsmoMergeSystem : EntitySystem {
		
		/// <summary>
		/// The host is the number under the drag and the guest is the dragged number; distance is
		/// the planar distance between the two touching digits and is used to rank candidates.
		/// </summary>
		public struct Merge {
			public OsmoDigit hostDigit;
			public OsmoDigit guestDigit;
			public OsmoNumber host;
			public OsmoNumber guest;
			public float distance;


			public Merge(OsmoNumber host, OsmoNumber guest, OsmoDigit hostDigit, OsmoDigit guestDigit, float distance) {
				this.host 			= host;
				this.guest 			= guest;
				this.hostDigit 		= hostDigit;
				this.guestDigit 	= guestDigit;
				this.distance 		= distance;
			}
		}


		[Enject]
		EntityModel<OsmoNumber> numbers;

		[SerializeField] private float mergeFeedbackScale 					= 1.25f;
		[SerializeField] private float mergeFeedbackScaleDuration 			= 0.1f;
		[SerializeField] private Color mergeFeedbackColor;
		[SerializeField] private Color mergeFeedbackOriginalColor			= Color.white;
		[SerializeField] private AudioClip mergeSound;

		/// <summary>
		/// dragNumber and dragDigit are set by OnDragStart and cleared by OnDragEnd; overNumber and
		/// overDigit are the nearest candidate host and its touched digit.
		/// </summary>
		private OsmoNumber dragNumber;
		private OsmoDigit dragDigit;
		private OsmoNumber overNumber;
		private OsmoDigit overDigit;
		/// <summary>
		/// Last frame's overNumber, so scale and tint feedback changes only when the hovered host
		/// changes.
		/// </summary>
		private OsmoNumber overNumberOld;
		/// <summary>
		/// When set, Update destroys this object on the next frame and clears the field.
		/// </summary>
		private GameObject destroyIt;

		/// <summary>
		/// potentialMerges is rebuilt every frame during a drag; merges holds the merges whose
		/// DoMerge coroutine is still running.
		/// </summary>
		private List<Merge> potentialMerges = new List<Merge>();
		private List<Merge> merges = new List<Merge>();


		public override void Start() {
			base.Start();

			numbers.OnEntityAdded 		+= OnOsmoNumberAdded;
			numbers.OnEntityRemoved 	+= OnOsmoNumberRemoved;
		}


		public void Update() {
			numbers.Clean();

			if(destroyIt) {
				Destroy(destroyIt);
				destroyIt = null;
			}

			if(dragNumber && !dragNumber.BlobMode) {
				// Process merges

				ProcessPotentialMerges();
			}

			// The new host grows to mergeFeedbackScale around its touched digit and is tinted. The
			// old host eases back to scale 1 but keeps its tint while it still takes part in a
			// merge.
			if(overNumber != overNumberOld)  {
				if(overNumber) {
					overNumber.Scale(mergeFeedbackScale, mergeFeedbackScaleDuration, overDigit.Digit);
					overNumber.Digits.ForEach(d => {
						d.SetBackgroundColor(mergeFeedbackColor);
					});
				}

				if(overNumberOld) {
					// overDigit is not cleared with overNumber, so here it is the current host's
					// digit if there is one, otherwise the last digit hovered.
					overNumberOld.Scale(1.0f, 0.2f, overDigit.Digit, Ease.BackOut);
					if(!IsMerging(overNumberOld)) {
						overNumberOld.Digits.ForEach(d => {
							d.SetBackgroundColor(mergeFeedbackOriginalColor);
						});
					}
				}
				overNumberOld = overNumber;
			}
		}


		public bool IsDragging() {
			// Unity's object-to-bool conversion is false when no number is dragged or the dragged
			// one has been destroyed.
			return dragNumber;
		}


		public bool IsMerging(OsmoNumber n) {
			foreach(Merge merge in merges) {
				if(merge.host == n || merge.guest == n) {
					return true;
				}
			}
			return false;
		}


		public bool IsMerging() {
			return merges.Count > 0;
		}


		private void OnOsmoNumberAdded(OsmoNumber n) {
			n.DigitDragStart 	+= OnDragStart;
			n.DigitDragEnd 		+= OnDragEnd;
		}
		

		private void OnOsmoNumberRemoved(OsmoNumber n) {
			n.DigitDragStart 	-= OnDragStart;
			n.DigitDragEnd 		-= OnDragEnd;
		}


		private void OnDragStart(OsmoNumber n, OsmoDigit d) {
			dragNumber					= n;
			dragDigit 					= d;

			dragNumber.Digits.ForEach(di => {
				di.SetBackgroundColor(mergeFeedbackColor);
			});

			// Interaction stays blocked until the drag ends without a target, or until DoMerge
			// finishes.
			n.blockInteraction 			= true;
		}


		private void OnDragEnd(OsmoNumber n, OsmoDigit d) {
			if(overNumber) {
				// overNumber is only set together with a non-empty potentialMerges, so index 0 is
				// the nearest candidate. StartCoroutine runs DoMerge up to its first yield right
				// away, so the merge is already in merges when the next Update releases the hover
				// feedback.
				StartCoroutine(DoMerge(potentialMerges[0]));

			} else {
				n.blockInteraction 		= false;

				dragNumber.Digits.ForEach(di => {
					di.SetBackgroundColor(mergeFeedbackOriginalColor);
				});
			}

			dragNumber 					= null;
			dragDigit 					= null;
			overNumber					= null;
		}


		private IEnumerator DoMerge(Merge merge) {
			if(mergeSound) {
				SoundMgr.PlaySoundOnCam(mergeSound, 0.4f);
			}

			// Move elements in the evaluation stack
			numbers.Remove(merge.guest);
			numbers.Insert(0, merge.guest);
			numbers.Remove(merge.host);
			numbers.Insert(0, merge.host);
			merges.Add(merge);

			// disable snapping
			merge.guest.blockInteraction 	= true;
			merge.host.blockInteraction 	= true;

			// pretty pretty
			OsmoNumber host 	= merge.host;
			OsmoNumber guest 	= merge.guest;

			// Get digit range for addition
			int hostMinDigit 	= NumberUtility.GetMinDigit(host.Value);
			int guestMinDigit 	= NumberUtility.GetMinDigit(guest.Value);
			int minDigit 		= Mathf.Min(hostMinDigit, guestMinDigit);
			int maxDigit 		= NumberUtility.GetMaxDigit(NumberUtility.AddFloatsSafely(host.Value, guest.Value));

			host.Digits.ForEach(d => {
				d.Draggable.enabled = false;
			});

			guest.Digits.ForEach(d => {
				d.Draggable.enabled = false;
			});

			// move guest below host
			Vector3 pos 		= host.GetPosition(0);
			pos.y 				-= 1.2f;

			guest.TranslateTo(pos, 0.5f, 0, Ease.BackOut);

			// wait then handle the rest
			yield return new WaitForSeconds(0.65f);

			guest.GetComponent<Snake>().enabled = false;

			OsmoDigit carryDigit = null;

			for(int index = minDigit; index <= maxDigit; index++) {
				OsmoDigit digit1 = host.GetDigit(index);
				OsmoDigit digit2 = guest.GetDigit(index);

				// A host column that is missing is created as 0 and tinted. Positions above zero
				// are placed first among siblings and the rest last. The two frame waits come
				// before the moves below read its position.
				if(digit1 == null) {
					//Create basis digit
					digit1 = host.CreateDigit(0, false, index);
					digit1.GetComponent<Dragable>().enabled = false;
					digit1.SetBackgroundColor(mergeFeedbackColor);

					if(digit1.Digit > 0) {
						digit1.transform.SetAsFirstSibling();
					} else {
						digit1.transform.SetAsLastSibling();
					}

					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
				}

				// The carry from the previous column is lifted 1.2 above the target digit and then
				// slides down onto it while this column continues.
				if(carryDigit) {
					yield return new WaitForEndOfFrame();

					// lift carry up
					pos 				= digit1.transform.position;
					pos.y 				+= 1.2f;
					yield return StartCoroutine(AnimationUtils.Move(carryDigit.transform, carryDigit.transform.position, pos, 0.3f, Ease.Linear));
					StartCoroutine(AnimationUtils.Move(carryDigit.transform, carryDigit.transform.position, digit1.transform.position, 0.5f, Ease.Linear));
				}

				if(digit2) {
					StartCoroutine(AnimationUtils.Move(digit2.transform, digit2.transform.position, digit1.transform.position, 0.5f, Ease.Linear));
				}

				yield return new WaitForSeconds(0.1f);

				yield return StartCoroutine(AnimationUtils.Scale(digit1.transform, digit1.transform.localScale.x, 1.5f, 0.2f));

				if(mergeSound) {
					SoundMgr.PlaySoundOnCam(mergeSound, 0.4f);
				}

				// Example: host 7, guest 5 and no carry give 12, so carry = (12 - 2) / 10 = 1 and
				// the host digit becomes 2.
				int value 	= digit1.Value + (digit2 ? digit2.Value : 0) + (carryDigit ? carryDigit.Value : 0);
				int carry 	= (value - (value % 10)) / 10;
				value 		%= 10;

				digit1.SetValue(value);

				yield return new WaitForSeconds(0.08f);

				yield return StartCoroutine(AnimationUtils.Scale(digit1.transform, digit1.transform.localScale.x, 1.0f, 0.1f));

				if(carry > 0) {
					// The guest's digit for this column is reused to show the carry, or else the
					// previous carry digit. If digit values stay within 0 to 9, a positive carry
					// needs one of them, since the host digit alone is at most 9.
					carryDigit = digit2 ? digit2 : (carryDigit ? carryDigit : null);
					carryDigit.SetValue(carry);

				} else {
					// Empty space
					// Clear carry
					carryDigit = null;

					// Deactivate digit
					if(digit2) {
						digit2.gameObject.SetActive(false);
					}
				}
			}

			merges.Remove(merge);

			merge.guest.blockInteraction 	= false;
			merge.host.blockInteraction 	= false;

			// The host's value is rebuilt from its atoms, and then every digit's atoms snap to
			// their segment positions.
			host.UpdateValueFromAtoms();

			host.Digits.ForEach(d => {
				d.Atoms.ForceElementPositions(d.Atoms.SegmentDistance);
			});

			// A host still receiving another merge stays undraggable until that merge ends.
			if(!IsMergeHost(host)) {
				host.Digits.ForEach(d => {
					d.Draggable.enabled = true;
				});
			}

			// Unlock grouping, but disable everything
			guest.enabled = false;
			guest.Digits.ForEach(d => {
				d.enabled = false;
			});
			guest.GetComponentsInChildren<OsmoAtom>().ToList().ForEach(a => {
				a.enabled = false;
			});

			guest.Digits.ForEach(d => {
				d.SetBackgroundColor(mergeFeedbackOriginalColor);
			});

			if(!IsMerging(host)) {
				host.Digits.ForEach(d => {
					d.SetBackgroundColor(mergeFeedbackOriginalColor);
				});
			}

			yield return null;

			Destroy(guest.gameObject);
		}


		/// <summary>
		/// Candidates exclude the dragged number, guests of running merges and numbers in blob
		/// mode; hosts of running merges can still be targets. Both boxes are flattened to z = 0,
		/// so numbers stacked at different depths still match on x/y overlap.
		/// </summary>
		private void ProcessPotentialMerges() {
			potentialMerges.Clear();

			foreach(OsmoNumber n in numbers) {
				if(n && !IsMergeGuest(n) && n != dragNumber && !n.BlobMode) {
					foreach(OsmoDigit d in n.Digits) {
						 // allow intersection on x and y
						Bounds dragCollider 	= dragDigit.Collider.bounds;
						dragCollider.center 	= new Vector3(dragCollider.center.x, dragCollider.center.y, 0.0f);
						
						Bounds otherCollider 	= d.Collider.bounds;
						otherCollider.center 	= new Vector3(otherCollider.center.x, otherCollider.center.y, 0.0f);

						if(otherCollider.Intersects(dragCollider)) {
							potentialMerges.Add(new Merge(n, dragNumber, d, dragDigit, Vector2.Distance(dragDigit.transform.position, d.transform.position)));
						}
					}
				}
			}

			// Nearest first, so index 0 decides overNumber here and the merge chosen in OnDragEnd.
			potentialMerges = potentialMerges.OrderBy(i => {
				return i.distance;
			}).ToList();


			if(potentialMerges.Count > 0) { 
				overNumber 	= potentialMerges[0].host;
				overDigit 	= potentialMerges[0].hostDigit;
			} else {
				overNumber = null;
			}
		}


		private bool IsMergeHost(OsmoNumber n) {
			foreach(Merge merge in merges) {
				if(merge.host == n) {
					return true;
				}
			}
			return false;
		}


		private bool IsMergeGuest(OsmoNumber n) {
			foreach(Merge merge in merges) {
				if(merge.guest == n) {
					return true;
				}
			}
			return false;
		}
	}
}
