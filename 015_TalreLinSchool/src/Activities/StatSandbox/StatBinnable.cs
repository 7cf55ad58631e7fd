/*
 * Makes a UI element deletable in bin mode. Setting Callback adds pointer-down and pointer-up
 * triggers, disables child buttons and the CanvasGroup, and starts a colour blink. Holding the
 * press for more than one second calls the callback with the element's sibling index. Clean
 * reverses all of this. Awake adds the CanvasGroup and Start finds or adds the EventTrigger, so
 * Callback can only be set after Start.
 */
using System.Collections;
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.StatSandbox
{
	public class StatBinnable : MonoBehaviour
	{
		/// <summary>
		/// The callback receives the element's sibling index, not an object reference.
		/// </summary>
		public delegate void CallBackType(int idx);

		[Inject]
		private MultiTouchMgr touchMgr;

		private EventTrigger trigger;

		private CanvasGroup group;

		/// <summary>
		/// Each set adds two more trigger entries on top of any already present, and only Clean
		/// removes them.
		/// </summary>
		public CallBackType Callback
		{
			set 
			{
				var entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerDown;
				// Starts the long-press timing that Update reads.
				entry.callback.AddListener((data) => { pressTimer = Time.time; pressed = true; });
				trigger.triggers.Add(entry);

				var upEntry = new EventTrigger.Entry();
				upEntry.eventID = EventTriggerType.PointerUp;
				// A release only resets the scale while a press is still pending; after the
				// callback fires or a drag cancels it, pressed is already false.
				upEntry.callback.AddListener((data) => { if (pressed) { pressed = false; thisRT.localScale = Vector3.one; } });
				trigger.triggers.Add(upEntry);

				// The sibling index is read when the long press completes, so reordering siblings
				// meanwhile changes the index passed.
				callbackPressed = () => { value(transform.GetSiblingIndex()); };

				foreach(var button in GetComponentsInChildren<Button>())
				{
					button.enabled = false;
				}
				group.interactable = false;

				active = true;
				timer = Time.time;
			}
		}

		/// <summary>
		/// Blinking in Update only runs while this is true.
		/// </summary>
		private bool active;

		public bool blinking = true;

		[SerializeField]
		private Color neutral1 = Color.white;

		/// <summary>
		/// Not serialized; this is the blink target for plain UI graphics, while neutral1 is used
		/// for ImagePhotoshop tints.
		/// </summary>
		private Color neutral2 = Color.black;

		ImagePhotoshop[] TImage;

		MaskableGraphic[] TImageUI;

		Color usedColor;

		private float timer;

		private bool usePhotoshopImage;

		/// <summary>
		/// The integer overload of Random.Range excludes the maximum, so each element gets a
		/// whole-number blink speed from 5 to 20.
		/// </summary>
		private float randomAccel;

		private float pressTimer;

		private bool pressed;

		private delegate void callbackPressedType();

		private callbackPressedType callbackPressed;

		private RectTransform thisRT;

		/// <summary>
		/// Clears every trigger entry, re-enables child buttons and the CanvasGroup, then puts back
		/// the colour captured before blinking.
		/// </summary>
		public void Clean()
		{
			trigger.triggers.Clear();
			foreach(var button in GetComponentsInChildren<Button>())
			{
				button.enabled = true;
			}
			group.interactable = true;

			active = false;
			if (blinking)
			{
				if (usePhotoshopImage)
				{
					foreach(var image in TImage)
					{
						image.ColorTint = usedColor;
					}
				}
				else
				{
					foreach(var image in TImageUI)
					{
						// Only Image and RawImage get a colour here; other MaskableGraphic types
						// found in the fallback are skipped.
						var asImage = image as Image;
						if (asImage)
						{
							asImage.color = usedColor;
							continue;
						}
						var asRawImage = image as RawImage;
						if (asRawImage)
						{
							asRawImage.color = usedColor;
							continue;
						}
					}
				}
			}
		}

		private void OnDestroy() 
		{
			if (trigger)
			{
				if (trigger.triggers.Count > 0)
				{
					trigger.triggers.Clear();
				}
				Destroy(trigger);
			}
		}

		private void Awake()
		{
			// The CanvasGroup is added, not looked up, so a new one is created on each Awake.
			group = gameObject.AddComponent<CanvasGroup> ();
			randomAccel = Random.Range(5, 21);
		}

		private void Start() 
		{
			trigger = GetComponent<EventTrigger>();
			if (!trigger)
			{
				trigger = gameObject.AddComponent<EventTrigger>();
			}

			thisRT = transform as RectTransform;
		}

		private void Update()
		{
			if (blinking)
			{
				// The graphics are searched once, on the first blinking Update. When no
				// ImagePhotoshop is found, the code falls back to every MaskableGraphic under this
				// object.
				if (TImage == null)
				{
					TImage = GetComponentsInChildren<ImagePhotoshop>();
					if (TImage.Length == 0) // Fallback
					{
						usePhotoshopImage = false;
						TImageUI = GetComponentsInChildren<MaskableGraphic>();
					}
					else
					{
						usePhotoshopImage = true;
					}
				}

				if (active)
				{
					// A default Color means nothing has been captured yet, so the first active
					// frame records the current tint (or white for the fallback) as the colour to
					// restore.
					if (usedColor == default(Color))
					{
						usedColor = usePhotoshopImage ? TImage[0].ColorTint : Color.white;
					}

					// The blend weight runs from 0.4 (cos = 1) down to 0 (cos = -1). For example,
					// with randomAccel 10 and 0.314 s elapsed, the cosine is about -1 and the
					// element shows its own colour.
					float interpo = (1f + Mathf.Cos((Time.time - timer) * randomAccel)) * 0.2f;

					if (usePhotoshopImage)
					{
						if (TImage.Length > 0)
						{
							foreach(var image in TImage)
							{
								image.ColorTint = Color.Lerp(usedColor, neutral1, interpo);
							}
						}
					}
					else
					{
						foreach(var image in TImageUI)
						{
							var asImage = image as Image;
							if (asImage)
							{
								asImage.color = Color.Lerp(usedColor, neutral2, interpo);
								continue;
							}

							var asRawImage = image as RawImage;
							if (asRawImage)
							{
								asRawImage.color = Color.Lerp(usedColor, neutral2, interpo);
								continue;
							}
						}
					}
				}
			}

			// While held, the scale shrinks linearly: 0.25 s gives 0.75. After one second the
			// callback fires, and a drag from MultiTouchMgr cancels the press.
			if (pressed)
			{
				var delta = Time.time - pressTimer;
				if (delta > 1f)
				{
					pressed = false;
					callbackPressed();
					StartCoroutine(ResetSizeCoroutine());
				}
				else
				{
					if (touchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
					{
						pressed = false;
						thisRT.localScale = Vector3.one;
					}
					else
					{
						thisRT.localScale = Vector3.one * (1f - delta);
					}
				}
			}
		}

		private IEnumerator ResetSizeCoroutine()
		{
			// Waits until the end of the frame before restoring the size after the callback fires.
			yield return new WaitForEndOfFrame();
			thisRT.localScale = Vector3.one;
		}
	}
}
