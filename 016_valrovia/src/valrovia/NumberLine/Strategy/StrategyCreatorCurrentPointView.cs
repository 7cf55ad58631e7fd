/*
 * Shows the strategy creator's current point as a marker that scales in and out and moves along
 * the number line's x axis. SetVisible tweens the scale and raises onVisible. MoveToTarget moves
 * the marker and then raises onDisplayInScreen with whether its x lies in the line's screen area.
 * The view listens to that event itself to keep IsInScreen up to date.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyCreatorCurrentPointView : MonoBehaviour
    {
        [Inject]
        private INumberLine numberLine;

        public event Action<bool> onDisplayInScreen;
        public event Action<bool> onVisible;

        public bool IsVisible { get; private set; }
        public bool IsInScreen { get; private set; }

        private void Awake()
        {
            // Starts at zero scale, matching the false default of IsVisible.
            transform.localScale = Vector3.zero;
            onDisplayInScreen += CheckDisplayInScreen;
        }

        private void OnDestroy()
        {
            onDisplayInScreen -= CheckDisplayInScreen;
        }

        public void SetVisible(bool _show)
        {
            if (IsVisible == _show)
            {
                return;
            }

            IsVisible = _show;

            transform.DOKill();
            transform.DOScale(IsVisible ? Vector3.one : Vector3.zero, 0.2f).SetEase(Ease.OutBounce);

            if( onVisible != null){ onVisible (IsVisible);}
        }

        public void MoveToTarget(Vector3 pos, bool animate)
        {
            // Only x is taken from the target; y is kept and z becomes 0.
            pos = new Vector3(pos.x, transform.position.y);
            // Slides only when fully scaled in. A hidden or still-scaling marker jumps instead,
            // and IsInScreen is updated at once.
            if (animate == true && transform.localScale == Vector3.one)
            {
                transform.DOKill();
                transform.DOMove(pos, 0.25f, false).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    // The in-screen check waits for the slide to end, so it reflects the final
                    // position.
                    if( onDisplayInScreen != null){ onDisplayInScreen (numberLine.IsInScreenArea (transform.position.x));}
                });
            }
            else
            {
                transform.position = pos;
                if( onDisplayInScreen != null){ onDisplayInScreen (numberLine.IsInScreenArea (transform.position.x));}
            }
        }

        private void CheckDisplayInScreen(bool inScreen)
        {
            IsInScreen = inScreen;
        }
    }
}
