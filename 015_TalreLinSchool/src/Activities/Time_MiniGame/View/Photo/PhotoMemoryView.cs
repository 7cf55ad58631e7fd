/*
 * Shows one photo slot. It switches between an uncaptured card, with description text, selection
 * frame and tinted background, and a captured card, with image, texts and star. The captured and
 * selected fields can also be edited in the Inspector; Update compares them with their *Old copies
 * and applies any change. Clicks are forwarded through Click, and SetValues fills the slot from a
 * memory without animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
	public class PhotoMemoryView : MonoBehaviour
	{
		public Action<PhotoMemoryView> Click;

		[Header("Dependencies")]
		[SerializeField]
		private Button button;
		[SerializeField]
		private Transform capturedTransform;
		[SerializeField]
		private Transform notCapturedTransform;
		[SerializeField]
		private CanvasGroup capturedCanvasGroup;
		[SerializeField]
		private CanvasGroup notCapturedCanvasGroup;
		[SerializeField]
		private Image capturedImage;
		[SerializeField]
		private Image notCapturedImage;
		[SerializeField]
		private Text notCapturedText;
		[SerializeField]
		private Text capturedText;
		[SerializeField]
		private Text capturedUnveiledText;
		[SerializeField]
		private Transform capturedStar;
		[SerializeField]
		private CanvasGroup capturedStarCanvasGroup;
		[SerializeField]
		private Transform notCapturedStar;
		[SerializeField]
		private CanvasGroup notCapturedStarCanvasGroup;
		[SerializeField]
		private Transform selectionFrame;
		[SerializeField]
		private Image notCapturedBackground;
		[SerializeField]
		private ParticleSystem starParticles;
		[SerializeField]
		private ParticleSystem pasteParticles;
		[SerializeField]
		private bool pasteParticlesEnabled;
		[Header("Parameters")]
		[SerializeField]
		private bool captured;
		[SerializeField]
		private bool selected;
		[SerializeField]
		private Color selectionColor;
		[SerializeField]
		private float capturedScale = 1.6f;
		private bool capturedOld;
		private bool selectedOld;
		private Color notCapturedBackgroundOriginalColor;

		public bool Animating { get; private set; }

		private void Awake()
		{
			// The untinted background colour is saved before any selection tint, so deselecting
			// can restore it.
			notCapturedBackgroundOriginalColor = notCapturedBackground.color;
		}

		private void Start()
		{
			SetCaptured(captured, false);
			SetSelected(selected);

			button.onClick.AddListener(OnClick);
		}

		private void Update()
		{
			UpdateCaptured();
			UpdateSelected();
		}

		private void OnClick()
		{
			if (Click != null) Click(this);
		}

		private void UpdateSelected()
		{
			if (selected != selectedOld){
				SetSelected(selected);
			}
		}

		private void UpdateCaptured()
		{
			if (captured != capturedOld){
				SetCaptured(captured);
			}
		}

		public void SetValues(Sprite image, string description, string unveiledDescription, bool captured, bool selected)
		{
			capturedImage.sprite = image;
			notCapturedText.text = description;
			capturedText.text = description;
			capturedUnveiledText.text = unveiledDescription;

			SetCaptured(captured, false);
			SetSelected(selected);
		}

		/// <summary>
		/// A scale of -1 means capturedScale is used. The animation runs only when captured is true
		/// and animate is set; every other call switches the two cards immediately.
		/// </summary>
		public void SetCaptured(bool captured, bool animate = true, float scale = -1.0f)
		{
			this.captured = captured;
			scale = scale == -1.0f ? capturedScale : scale;

			if (animate && captured){
				// This cancels any capture animation still running, together with the fade and
				// scale routines it started on this component.
				StopAllCoroutines();
				StartCoroutine(CaptureAnimation(scale));
			} else {
				capturedTransform.gameObject.SetActive(captured);
				notCapturedTransform.gameObject.SetActive(!captured);

				capturedCanvasGroup.alpha = 1.0f;
				notCapturedCanvasGroup.alpha = captured ? 0 : 1;

				capturedStarCanvasGroup.alpha = captured ? 1 : 0;
				notCapturedStarCanvasGroup.alpha = captured ? 0 : 1;

				SetSelected(selected);
			}

			capturedOld = captured;
		}

		/// <summary>
		/// The frame and tint change only while the slot is uncaptured. A captured slot records the
		/// flag but shows no selection.
		/// </summary>
		public void SetSelected(bool selected)
		{
			this.selected = selected;
			if (!captured){
				selectionFrame.gameObject.SetActive(selected);
				notCapturedBackground.color = selected ? selectionColor : notCapturedBackgroundOriginalColor;
			}

			selectedOld = selected;
		}

		/// <summary>
		/// The sequence moves the captured card to the parent's centre, grows it, and pops the star
		/// in. After a 2 second hold, it moves the card back, shrinks it to 1 and fades the
		/// uncaptured card out. From the end of the growth, this takes about 2.5 seconds before the
		/// texts return. Animating is true for the whole sequence, which lets the album manager
		/// wait for it.
		/// </summary>
		private IEnumerator CaptureAnimation(float scale)
		{
			Animating = true;

			// Making this slot the last sibling draws it above the other slots while it is
			// enlarged.
			transform.SetAsLastSibling();
			Vector3 originalPosition = capturedTransform.position;
			capturedTransform.position = transform.parent.position;
			capturedText.enabled = false;
			capturedUnveiledText.enabled = false;

			capturedTransform.gameObject.SetActive(true);
			notCapturedTransform.gameObject.SetActive(true);

			yield return StartCoroutine(AnimationUtils.Scale(capturedTransform, 0.5f, capturedScale, 0.5f, Ease.CubicInOut, Ease.CubicInOut, Ease.CubicInOut));

			starParticles.Play();
			StartCoroutine(AnimationUtils.Fade(capturedStarCanvasGroup, 0.0f, 1.0f, 0.1f, Ease.Linear, deactivateOnInvisible:true));
			StartCoroutine(AnimationUtils.Scale(capturedStar, 0.0f, 3.0f, 0.5f, Ease.BounceInOut, Ease.BounceInOut, Ease.BounceInOut));
			StartCoroutine(AnimationUtils.Scale(capturedStar, 3.0f, 1.0f, 0.5f, Ease.BounceOut, Ease.BounceOut, Ease.BounceOut));

			yield return new WaitForSeconds(2.0f);
			StartCoroutine(AnimationUtils.Move(capturedTransform, capturedTransform.position, originalPosition, 0.5f, Ease.BounceInOut, Ease.BounceInOut, true));

			yield return new WaitForSeconds(0.2f);
			StartCoroutine(AnimationUtils.Scale(capturedTransform, capturedScale, 1.0f, 0.5f, Ease.BounceOut, Ease.BounceOut, Ease.Linear));
			StartCoroutine(AnimationUtils.Fade(notCapturedCanvasGroup, 1.0f, 0.0f, 0.5f, Ease.Linear, true));
			yield return new WaitForSeconds(0.3f);

			if (pasteParticlesEnabled){
				pasteParticles.Play();
			}
			capturedText.enabled = true;
			capturedUnveiledText.enabled = true;
			Animating = false;
		}

		public void SetInteractable(bool interactable)
		{
			notCapturedCanvasGroup.interactable = interactable;
			capturedCanvasGroup.interactable = interactable;
		}
	}
}
