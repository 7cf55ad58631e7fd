/*
 * Opens and closes a panel by scaling its root horizontally with DOTween, then runs the content's
 * own visible animation if the content object is active. A request for the state already shown
 * returns after one frame without animating.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.NumericalInput.Write
{
    public class NumericalInputWriteOpenAnimator : ViewHandler
    {
        [SerializeField]
        private Transform root;
        [SerializeField]
        private NumericalWriteInputContent content;

        private bool isVisible = false;

        private void Awake()
        {
            // Starts at zero width so that the first open grows from nothing.
            root.localScale = new Vector3(0, 1, 1);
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

            // Stops any unfinished scale tween so that it cannot carry on against this new
            // request.
            root.DOKill();
            root.DOScaleX(visible ? 1 : 0, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                if (!visible)
                {
                    root.gameObject.SetActive(false);
                }
            });

            // The content starts after 0.2 s, before the 0.3 s scale tween has finished.
            yield return new WaitForSeconds(0.2f);

            if (content.gameObject.activeSelf)
            {
                yield return StartCoroutine(content.SetVisibleAnimation(visible));
            }
        }
    }
}
