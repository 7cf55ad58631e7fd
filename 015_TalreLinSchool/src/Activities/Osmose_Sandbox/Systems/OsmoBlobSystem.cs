/*
 * Toggles numbers between normal and blob display when the user taps or clicks one of them several
 * times in quick succession. Each frame Update polls mouse and touch taps. A completed multiple
 * tap casts a ray at the pointer, collects the numbers whose digit, or in blob mode whose atom,
 * was hit, and flips their blob mode. blobScaleFactor is pushed to each number as it is added and
 * to all numbers again whenever the value changes.
 */
using UnityEngine;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using System.Collections.Generic;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using Zenject;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Osmose_Sandbox.Systems
{
	public class OsmoBlobSystem : EntitySystem
	{
		[Inject] MultiTouchMgr multiTouch;

		[Header ("General Parameters")]
		[SerializeField] float blobScaleFactor = 2f;

		[Header ("Long Press (not supported anymore)")]
		[SerializeField] float longPressDuration = 1.5f;
		[SerializeField] bool longPressEnabled = true;
		[SerializeField] VALROVIA.Core.Math.Ease longPressSignifierEase = VALROVIA.Core.Math.Ease.QuartInOut;
		[SerializeField] float longPressSignifierEaseFactor = 2;

		[Header ("Multiple Tap")]
		[SerializeField] bool multipleTapEnabled = true;
		/// <summary>
		/// Number of quick releases that toggles blob mode; 2 makes it a double tap.
		/// </summary>
		[SerializeField] int multipleTapCount = 2;
		/// <summary>
		/// Longest gap in seconds between mouse releases before the count restarts.
		/// </summary>
		[SerializeField] float multipleTapBetweenTime = 0.3f;

		/// <summary>
		/// When true the number is anchored on the tapped digit while toggling; otherwise digit 0
		/// is used.
		/// </summary>
		[SerializeField] bool blobOnAnchor = false;
		/// <summary>
		/// When true, a blob-mode number with any digit whose pulsion flag is set stays in blob
		/// mode on a multiple tap.
		/// </summary>
		[SerializeField] bool preventUnblobIfPulsion = false;

		[SerializeField] AudioClip blobSound;

		[Enject] EntityModel<OsmoNumber> numbers;

		/// <summary>
		/// Numbers hit by the last ray, with blobDigits holding the digit that was hit for each.
		/// </summary>
		List<OsmoNumber> blobs = new List<OsmoNumber> ();
        List<OsmoDigit> blobDigits = new List<OsmoDigit>();

		/// <summary>
		/// Last value pushed to the numbers; when it differs from blobScaleFactor a new push
		/// follows. It starts at 0, so with the default factor of 2 the first Update pushes it.
		/// </summary>
		float blobScaleFactorOld;

		float longPressStartTime;
		bool longPressStarted;

		int mouseTouchCount;
		float mouseTouchTimeStamp;

		public override void Start ()
		{
			base.Start ();
			numbers.OnEntityAdded += StartNumber;
		}

		void StartNumber (OsmoNumber n)
		{
			n.BlobModeScale = blobScaleFactor;
		}

		void Update ()
		{
			UpdateMultipleTapGesture ();
			UpdateBlobModeScale ();
		}

        void UpdateMultipleTapGesture ()
		{
			UpdateMouseTap ();
			UpdateTouchTap ();
		}

		void UpdateTouchTap ()
		{
			if (multipleTapEnabled)
			{
                if (Input.touchCount > 0)
                {
                    var touch = Input.GetTouch(0);
                    // Uses the platform's tapCount for the first touch and acts only on the
                    // release that reaches multipleTapCount.
                    if (touch.phase == TouchPhase.Ended && touch.tapCount == multipleTapCount)
                    {
                        ProcessBlobIntersections(touch.position);
                        ProcessBlobEnd();
                    }
                }
            }
		}

        void UpdateMouseTap ()
		{
			// With 0.3 s and a count of 2, releases at 1.00 s and 1.25 s toggle; a second release
			// at 1.40 s finds the count reset to 0 and counts as a new first tap.
			if (Time.time > mouseTouchTimeStamp + multipleTapBetweenTime)
			{
				mouseTouchCount = 0;
			}

			if (Input.GetMouseButtonUp (0))
			{
				mouseTouchTimeStamp = Time.time;
				mouseTouchCount++;

                if (mouseTouchCount == multipleTapCount)
				{
					ProcessBlobIntersections (Input.mousePosition);
					ProcessBlobEnd ();
					// Reset so the next click starts a new sequence.
					mouseTouchCount = 0;
				}
			}
		}

		void UpdateBlobModeScale ()
		{
			// Picks up changes made to blobScaleFactor at run time.
			if (blobScaleFactor != blobScaleFactorOld)
				SetBlobModeScale (blobScaleFactor);
		}

		void SetBlobModeScale (float blobScaleFactor)
		{
			this.blobScaleFactor = blobScaleFactor;
			blobScaleFactorOld = blobScaleFactor;

			foreach (var number in numbers)
			{
				number.BlobModeScale = blobScaleFactor;
			}
		}

        bool ProcessBlobIntersections (Vector2 pixelCoordinates)
        {
            RaycastHit hit;
            // Casts from the pointer's world point along +Z; the collider hit is then matched by
            // GameObject against digits and atoms.
            Physics.Raycast(Camera.main.ScreenToWorldPoint(new Vector3(
                pixelCoordinates.x, 
                pixelCoordinates.y, 
                Camera.main.transform.position.z)), 
                Vector3.forward, out hit);

			// The lists are replaced only when the ray hits a collider; on a miss they keep the
			// previous hit.
			if (hit.collider)
            {
                blobs.Clear();
                blobDigits.Clear();

                foreach (var number in numbers)
				{
					// Numbers flagged blockInteraction are never collected.
					if (number != null && !number.blockInteraction)
					{
						foreach (var digit in number.Digits)
						{
							if (digit.gameObject == hit.collider.gameObject)
							{
								blobs.Add (number);
                                blobDigits.Add(digit);
                                break;
							}
							else if (number.BlobMode)
							{
								foreach (var t in digit.Atoms.transform)
								{
									if (((Transform)t).gameObject == hit.collider.gameObject)
									{
										blobs.Add (number);
                                        blobDigits.Add(digit);
                                        break;
									}
								}
							}
						}
					}
				}

                return true;
            } 

            return false;
        }

        void ProcessBlobExecuting ()
        {
			int i = 0;

			foreach (var blob in blobs)
			{
				if (blob.BlobMode && preventUnblobIfPulsion)
				{
					bool isPulsionInside = false;

					foreach (var d in blob.Digits)
					{
						if (d.pulsion)
						{
							isPulsionInside = true;
							break;
						}
					}

					if (isPulsionInside)
						continue;
				}

				if (blob.BlobMode)
				{
                    var scaleInit = blob.LocalScale;
                    var scaleFinal = 1.2f;
                    var elapsed = Time.time - longPressStartTime;
                    var delta = scaleFinal - scaleInit;
                    var duration = longPressDuration * longPressSignifierEaseFactor;
                    float scale = Interpolation.Interpolate(scaleInit, scaleInit + delta, elapsed, duration, longPressSignifierEase);
                    blob.Scale(scale, blobDigits[i].Digit);
				}
				else
				{
                    var scaleInit = blob.LocalScale;
                    var scaleFinal = blobScaleFactor * 0.8f;
                    var elapsed = Time.time - longPressStartTime;
                    var delta = scaleFinal - scaleInit;
                    var duration = longPressDuration * longPressSignifierEaseFactor;
                    float scale = Interpolation.Interpolate(scaleInit, scaleInit + delta, elapsed, duration, longPressSignifierEase);
                    blob.Scale(scale, blobDigits[i].Digit);
				}

				numbers.Remove (blob);
				numbers.Insert (0, blob);

				i++;
			}
        }

		void ProcessBlobFailed ()
		{
			int i = 0;
            
			foreach (var blob in blobs)
			{
				if (blob.BlobMode)
					blob.Scale (2, 0.1f, blobDigits[i].Digit, VALROVIA.Core.Math.Ease.Linear, true);
				else
					blob.Scale (1, 0.1f, blobDigits[i].Digit, VALROVIA.Core.Math.Ease.Linear, true);

				numbers.Remove (blob);
				numbers.Insert (0, blob);

				i++;
			}

			longPressStarted = false;
		}

		void ProcessBlobEnd ()
		{
			int i = 0;
            
			foreach (var blob in blobs)
			{
				if (blob.BlobMode && preventUnblobIfPulsion)
				{
					bool isPulsionInside = false;

					foreach (var d in blob.Digits)
					{
						if (d.pulsion)
						{
							isPulsionInside = true;
							break;
						}
					}

					if (isPulsionInside)
						continue;
				}

				// Anchors on the hit digit when blobOnAnchor is set, else on digit 0, before
				// flipping blob mode.
				blob.SetAnchorDigit (blobOnAnchor ? blobDigits[i].Digit : 0);
				blob.SetBlobMode (!blob.BlobMode, true, true);

				// Moves the toggled number to index 0 of the numbers model.
				numbers.Remove (blob);
				numbers.Insert (0, blob);

				if (blobSound)
					SoundMgr.PlaySoundOnCam (blobSound, 0.4f, false);

				i++;
			}

			longPressStarted = false;
		}
	}
}
