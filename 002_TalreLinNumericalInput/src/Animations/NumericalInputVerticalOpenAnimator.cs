/*
 * Places and animates a vertical numerical input panel according to the display side read from a
 * settings asset. Awake applies the side once: it shows the border matching Left or Right, then
 * either zeroes the scale for Default or anchors the panel to a side edge and moves it past that
 * edge by its width. SetVisibleAnimation then scales the Default panel or slides the others
 * horizontally, and deactivates the panel after a hide finishes.
 */
using System.Collections;
using DG.Tweening;
using TalreLin.NumericalInput.Settings;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.NumericalInput.Animations
{
  public class NumericalInputVerticalOpenAnimator : ViewHandler
  {
    [SerializeField]
    private RectTransform root;

    [SerializeField]
    private NumericalInputVerticalSettings settings;

    [SerializeField]
    private Ease visibleEase = Ease.OutBack;

    [SerializeField]
    private Ease invisibleEase = Ease.InBack;

    [SerializeField]
    private float visibleDuration = 0.3f;

    [SerializeField]
    private float invisibleDuration = 0.2f;

    [SerializeField]
    private GameObject leftSideBorder;

    [SerializeField]
    private GameObject rightSideBorder;

    private bool isVisible;

    void Awake()
    {
      var currentDisplaySide = settings.CurrentDisplaySide;
      leftSideBorder.SetActive(currentDisplaySide == NumericalInputVerticalSettings.DisplaySide.Left);
      rightSideBorder.SetActive(currentDisplaySide == NumericalInputVerticalSettings.DisplaySide.Right);

      // Left uses x = 0, and any side other than Left, including Right, uses the parent's right
      // edge at x = 1.
      var x = currentDisplaySide == NumericalInputVerticalSettings.DisplaySide.Left ? 0 : 1;
      switch (currentDisplaySide)
      {
        case NumericalInputVerticalSettings.DisplaySide.Default:
          root.localScale = Vector3.zero;
          break;
        default:
          root.anchorMin = new Vector2(x, 0.5f);
          root.anchorMax = new Vector2(x, 0.5f);
          root.pivot = new Vector2(x, 0.5f);
          var m = settings.CurrentDisplaySide == NumericalInputVerticalSettings.DisplaySide.Left ? -1 : 1;
          // Shifts the panel outward by its width: with a width of 200, Left gives x = -200 and
          // Right gives x = 200, so the panel starts just outside the edge it is anchored to.
          root.anchoredPosition = new Vector2(root.sizeDelta.x * m, 0);
          break;
      }
    }

    public override IEnumerator SetVisibleAnimation(bool visible)
    {
      yield return null;

      // A request for the state already recorded ends here, so no tween restarts.
      if (isVisible == visible)
      {
        yield break;
      }

      isVisible = visible;

      if (visible)
      {
        root.gameObject.SetActive(true);
      }

      root.DOKill();
      var scale = visible ? Vector3.one : Vector3.zero;
      var ease = visible ? visibleEase : invisibleEase;
      var duration = visible ? visibleDuration : invisibleDuration;
      if (settings.CurrentDisplaySide == NumericalInputVerticalSettings.DisplaySide.Default)
      {
        root.DOScale(scale, duration)
          .SetEase(ease)
          .OnComplete(() =>
          {
            if (!visible)
            {
              root.gameObject.SetActive(false);
            }
          });
      }
      else
      {
        var sign = settings.CurrentDisplaySide == NumericalInputVerticalSettings.DisplaySide.Left ? -1 : 1;
        var width = root.sizeDelta.x * sign;
        root.DOAnchorPosX(visible ? 0 : width, duration)
          .SetEase(ease)
          .OnComplete(() =>
          {
            if (!visible)
            {
              root.gameObject.SetActive(false);
            }
          });
      }
    }
  }
}
