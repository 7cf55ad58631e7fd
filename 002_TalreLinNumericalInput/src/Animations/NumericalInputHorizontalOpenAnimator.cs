/*
 * Places and animates a horizontal numerical input panel according to the display side held in a
 * shared settings asset. Awake applies the current side and subscribes to the settings' change
 * event, and OnDestroy unsubscribes. With the Default side the panel grows from or shrinks to zero
 * scale; with Bottom it is anchored to the parent's bottom edge and slides vertically.
 * SetVisibleAnimation records the requested state, so repeated requests for the same state do
 * nothing.
 */
using System.Collections;
using DG.Tweening;
using TalreLin.NumericalInput.Settings;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.NumericalInput.Animations
{
  public class NumericalInputHorizontalOpenAnimator : ViewHandler
  {
    [SerializeField]
    private RectTransform root;

    [SerializeField]
    private NumericalInputHorizontalSettings settings;

    [SerializeField]
    private Ease visibleEase = Ease.OutBack;

    [SerializeField]
    private Ease invisibleEase = Ease.InBack;

    [SerializeField]
    private float visibleDuration = 0.3f;

    [SerializeField]
    private float invisibleDuration = 0.2f;

    private bool isVisible;

    private void Awake()
    {
      OnDisplaySideChanged();

      settings.onDisplaySideChanged += OnDisplaySideChanged;
    }

    private void OnDestroy()
    {
      settings.onDisplaySideChanged -= OnDisplaySideChanged;
    }

    private void OnDisplaySideChanged()
    {
      var currentDisplaySide = settings.CurrentDisplaySide;
      // Bottom anchors and pivots at y = 0, and every other side uses the vertical centre.
      var y = currentDisplaySide == NumericalInputHorizontalSettings.DisplaySide.Bottom ? 0f : 0.5f;
      if (currentDisplaySide == NumericalInputHorizontalSettings.DisplaySide.Default)
      {
        root.localScale = Vector3.zero;
      }
      else
      {
        root.localScale = Vector3.one;
      }
      root.anchorMin = new Vector2(0.5f, y);
      root.anchorMax = new Vector2(0.5f, y);
      root.pivot = new Vector2(0.5f, y);
      // For Bottom the panel is moved down by its own height, so a height of 300 gives y = -300
      // and puts it just below the anchor; showing tweens it back to 0.
      root.anchoredPosition = new Vector2(0, currentDisplaySide == NumericalInputHorizontalSettings.DisplaySide.Bottom ? -root.sizeDelta.y : 0);
      StartCoroutine(SetVisibleAnimation(false));
    }

    public override IEnumerator SetVisibleAnimation(bool visible)
    {
      yield return null;

      if (isVisible == visible)
      {
        yield break;
      }

      isVisible = visible;

      if (visible)
      {
        root.gameObject.SetActive(true);
      }

      // Stops any tween still running on root, so a new show or hide replaces it rather than
      // competing with it.
      root.DOKill();
      var scale = visible ? Vector3.one : Vector3.zero;
      var duration = visible ? visibleDuration : invisibleDuration;
      var ease = visible ? visibleEase : invisibleEase;
      switch (settings.CurrentDisplaySide)
      {
        case NumericalInputHorizontalSettings.DisplaySide.Default:
          root.DOScale(scale, duration)
            .SetEase(ease)
            .OnComplete(() =>
            {
              if (!visible)
              {
                root.gameObject.SetActive(false);
              }
            });
          break;
        case NumericalInputHorizontalSettings.DisplaySide.Bottom:
          root.DOAnchorPosY(visible ? 0 : -root.sizeDelta.y, duration)
            .SetEase(ease)
            .OnComplete(() =>
            {
              if (!visible)
              {
                root.gameObject.SetActive(false);
              }
            });
          break;
      }
    }
  }
}
