/*
 * Slides a UI panel between its layout position and a hidden y of 79 with DOTween, rotating an
 * arrow to match. SetVisible snaps instantly, while a button click animates.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.NoomFence {
	public class NoomFenceExpressionPanel : MonoBehaviour {
		[SerializeField] Button openCloseButton;
		[SerializeField] RectTransform panelRectTransform;
		[SerializeField] Transform arrow;
		float closedY = 79;
		/// <summary>
		/// Taken in Awake from the panel's layout position.
		/// </summary>
		float openedY;

		void Awake() {
			openCloseButton.onClick.AddListener(HandleOpenCloseButtonClicked);
			this.openedY = panelRectTransform.anchoredPosition.y;
		}

		public void SetVisible(bool visible) {
			if (!visible) {
				panelRectTransform.DOAnchorPosY(closedY, 0);
				arrow.transform.DOLocalRotate(Vector3.zero, 0);
			} else {
				panelRectTransform.DOAnchorPosY(openedY, 0);
				arrow.transform.DOLocalRotate(new Vector3(0, 0, 180), 0);
			}

			// After a snap, the button is enabled only while the panel is hidden.
			openCloseButton.enabled = !visible;
		}

		public void HandleOpenCloseButtonClicked() {
			// Disabled until the tween's completion callback, so clicks can't start overlapping
			// tweens.
			openCloseButton.enabled = false;

			const float threshold = 1f;

			// Any y below openedY + 1 counts as open, so the click closes the panel; otherwise it
			// opens.
			if (panelRectTransform.anchoredPosition.y < (openedY + threshold)) {
				AnimateClosingPanel();
			} else {
				AnimateOpeningPanel();
			}
		}

		private void AnimateClosingPanel() {
			panelRectTransform.DOAnchorPosY(closedY, 0.45f).SetEase(Ease.InBack).OnComplete(HandleClosingPanelComplete);
		}

		private void AnimateOpeningPanel() {
			panelRectTransform.DOAnchorPosY(openedY, 0.45f).SetEase(Ease.OutBack).OnComplete(HandleOpeningPanelComplete);
			arrow.transform.DOLocalRotate(new Vector3(0, 0, 180), 0.45f);
		}

		void HandleClosingPanelComplete() {
			openCloseButton.enabled = true;
			// The arrow turns back only after the slide finishes. When opening, it turns alongside
			// the slide.
			arrow.transform.DOLocalRotate(Vector3.zero, 0.25f);
		}

		void HandleOpeningPanelComplete() {
			openCloseButton.enabled = true;
		}
	}
}
