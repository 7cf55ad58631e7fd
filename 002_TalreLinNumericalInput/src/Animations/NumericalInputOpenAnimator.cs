/*
 * Shows and hides a panel by tweening its scale between zero and one, with a separate ease and
 * duration for each direction. Awake starts the panel at zero scale. SetVisibleAnimation waits one
 * frame, ignores requests that match the last recorded state, and deactivates the panel only after
 * a hide tween finishes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.NumericalInput.Animations
{
  public class NumericalInputOpenAnimator : ViewHandler
  {
    [SerializeField]
    private Transform root;

    [SerializeField]
    private Ease visibleEase = Ease.OutBack;

    [SerializeField]
    private Ease invisibleEase = Ease.InBack;

    [SerializeField]
    private float visibleDuration = 0.3f;

    [SerializeField]
    private float invisibleDuration = 0.2f;
    
    private bool isVisible;

    void Awake()
    {
      root.localScale = Vector3.zero;
    }


    public override IEnumerator SetVisibleAnimation(bool visible)
    {
      // Waits one frame before comparing states and starting any tween.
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

      var scale = visible ? Vector3.one : Vector3.zero;
      var ease = visible ? visibleEase : invisibleEase;
      var duration = visible ? visibleDuration : invisibleDuration;
      root.DOKill();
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
  }
}
