/*
 * Switches between horizontally laid-out stat views inside a ScrollRect. Each navigation button
 * picks a view, and SelectView starts a timed transition that Update drives: it fades the old
 * view's CanvasGroup out, fades the new one in and slides the scroll between fixed normalized
 * positions. The three animations share one start time but each has its own length and curve.
 * Input on the parent CanvasGroup stays blocked from BeginTransition until the fade-in finishes.
 * The class also opens a label-drawing slate and copies a screen capture into the chosen label's
 * texture.
 */
using TalreLin.ScreenShoter;
using TalreLin.Slate;
using TalreLin.School.Activities.StatSandbox.Storage;
using TalreLin.School.Activities.StatSandbox.Views;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

namespace TalreLin.School.Activities.StatSandbox {
	public class StatViewSelector : MonoBehaviour {
		#region Init Setup
		[SerializeField] Image[] buttons;
		[SerializeField] Sprite[] buttonOffSprites;
		[SerializeField] Sprite[] buttonOnSprites;
		/// <summary>
		/// Normalized horizontal scroll position for each view, indexed the same way as the content
		/// children and the buttons.
		/// </summary>
		[SerializeField] float[] THardCodedPosition = new float[]{0.028f, 0.3425f, 0.6595f, 0.982f};

		int currentDisplayedViewIndex;
		#endregion

		#region Transition
		CanvasGroup canvasGroupToDisappear;
		CanvasGroup canvasGroupToAppear;
		/// <summary>
		/// Time.time when the current transition began; all three animations measure their progress
		/// from it.
		/// </summary>
		float timer;
		#endregion


		#region Connected Object
		[SerializeField] RectTransform navigation;
		[SerializeField] StatBin bin;
		[SerializeField] CanvasGroup parentCanvasGroup;
		[SerializeField] GameObject labelMaker;

		[SerializeField] Slate.Slate slate;
		[SerializeField] CanvasScreenShoter screenShoter;
		#endregion

		#region Easing Functions
		[Header("Easing Functions")]
		[SerializeField] AnimationCurve translateCurve;
		[SerializeField, Range(0, 5)] float translateLength;
		[SerializeField] AnimationCurve appairCurve;
		[SerializeField, Range(0, 5)] float appairLength;
		[SerializeField] AnimationCurve disappairCurve;
		[SerializeField, Range(0, 5)] float disappairLength;
		[SerializeField, Range(0, 5)] float chaos;
		#endregion

		#region AutoScroll
		ScrollRect scrollRect;
		/// <summary>
		/// -1 means no scroll move is running; SelectView sets both and the end of the move resets
		/// them.
		/// </summary>
		int idxMoveFrom = -1;
		int idxMoveTo = -1;
		#endregion

		#region Local Cache
		StatLabel currentStatLabel;
		bool inTransition;
		#endregion



		#region Functions
		void Awake() {
			scrollRect = GetComponent<ScrollRect>();
		}

		void Start() {
			foreach (var view in GetComponentsInChildren<StatView>()) {
				view.Refresh();
			}

			inTransition = false;
			SetView(currentDisplayedViewIndex);
			EndTransition();

			// Makes the starting view fully visible at once, without a fade.
			scrollRect.content.GetChild(currentDisplayedViewIndex).GetComponent<CanvasGroup>().alpha = 1;

			for (int i = 0; i < buttons.Length; ++i) {
				var encapsulatedIdx = i;
				var entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerClick;
				// Each button needs an EventTrigger component. Clicking the button of the view
				// already shown does nothing; any other button also empties the bin.
				entry.callback.AddListener((data) => {
					if (encapsulatedIdx != currentDisplayedViewIndex) {
						SelectView(encapsulatedIdx);
						bin.CleanBin();
					}
				});

				buttons[i].GetComponent<EventTrigger>().triggers.Add(entry); 
			}
		}


		void BeginTransition() {
			parentCanvasGroup.interactable = false;
			parentCanvasGroup.blocksRaycasts = false;
			inTransition = true;

			for (int i = 0; i < buttons.Length; ++i) {
				// During a transition every button shows its "on" sprite; EndTransition restores
				// "off" on all but the current one.
				buttons[i].sprite = buttonOnSprites[i];
			}
		}


		void EndTransition() {
			for (int i = 0; i < buttons.Length; ++i) {
				buttons[i].sprite = buttonOffSprites[i];
			}

			buttons[currentDisplayedViewIndex].sprite = buttonOnSprites[currentDisplayedViewIndex];

			parentCanvasGroup.interactable = true;
			parentCanvasGroup.blocksRaycasts = true;
			inTransition = false;
		}



		public void SelectView(int idx) {
			// Clicks during a transition are dropped, not queued.
			if (inTransition || idx == currentDisplayedViewIndex) {
				return;
			}

			BeginTransition();

			idxMoveFrom = currentDisplayedViewIndex;
			idxMoveTo = idx;
			// The index changes at once, before the animation, so EndTransition later highlights
			// the new button.
			currentDisplayedViewIndex = idx;
			canvasGroupToDisappear = scrollRect.content.GetChild(idxMoveFrom).GetComponent<CanvasGroup>();
			canvasGroupToAppear = scrollRect.content.GetChild(idxMoveTo).GetComponent<CanvasGroup>();
			timer = Time.time;
			inTransition = true;
		}


		void SetView (int idx) {
			currentDisplayedViewIndex = idx;
			scrollRect.horizontalNormalizedPosition = THardCodedPosition[idx];
		}

		public IEnumerator ResetAllViewsCoroutine() {
			yield return new WaitForEndOfFrame();
			foreach (var view in transform.GetComponentsInChildren<StatView>()) {
				view.Refresh();
			}
		}



		void Update() {
			if (!inTransition && !canvasGroupToDisappear && idxMoveTo < 0) {
				return;
			} else if (canvasGroupToDisappear) {
				// A zero length gives t = 1, so the step finishes on its first frame instead of
				// dividing by zero; the curve output is clamped because alpha must stay within
				// 0..1.
				var t = disappairLength == 0 ? 1 : (Time.time - timer) / disappairLength;
				canvasGroupToDisappear.alpha = Mathf.Clamp01(disappairCurve.Evaluate(t));

				if (t >= 1) {
					canvasGroupToDisappear.alpha = 0;
					canvasGroupToDisappear = null;
				}
			}

			if (canvasGroupToAppear) {
				var t = appairLength == 0 ? 1 : (Time.time - timer) / appairLength;
				canvasGroupToAppear.alpha = Mathf.Clamp01(appairCurve.Evaluate(t));

				if (t >= 1) {
					canvasGroupToAppear.alpha = 1;
					canvasGroupToAppear = null;
					// The end of the fade-in, not of the scroll move, gives input back, so with a
					// longer translateLength the scroll can still be sliding after that.
					EndTransition();
				}
			}
			
			if (idxMoveFrom >= 0 && idxMoveTo >= 0) {
				var t = translateLength == 0 ? 1 : (Time.time - timer) / translateLength;
				var value = THardCodedPosition[idxMoveFrom];
				var move = THardCodedPosition[idxMoveTo] - value;
				// E.g. moving from view 0 to view 2 gives 0.028 + 0.6315 × curve(t); a curve value
				// of 0.5 puts the scroll at about 0.344.
				scrollRect.horizontalNormalizedPosition = value + move * translateCurve.Evaluate(t);

				if (t >= 1) {
					// Snaps exactly onto the target, since the curve at the last frame's t may not
					// land on it.
					SetView(idxMoveTo);

					idxMoveFrom = idxMoveTo = -1;
				}
			}
		}

		#region Functions for slate
		public void OpenSlate(StatLabel label) {
			currentStatLabel = label;
			slate.Reset();
			labelMaker.SetActive(true);
		}

		public void OnClickTakeScreenShot() {
			StartCoroutine(TakeScreenShotCoroutine());
		}

		IEnumerator TakeScreenShotCoroutine() {
			var tex = screenShoter.TakeScreenShot(50, true);

			yield return new WaitForSeconds(0.1f);

			// Needs OpenSlate to have set currentStatLabel. Resize gives the texture the capture's
			// size, SetPixels copies the captured pixels and Apply uploads them.
			var labelTex = currentStatLabel.Texture;
			labelTex.Resize(tex.width, tex.height);
			labelTex.SetPixels(tex.GetPixels());
			labelTex.Apply();
			labelMaker.SetActive(false);
		}
		#endregion
		#endregion
	}

}
