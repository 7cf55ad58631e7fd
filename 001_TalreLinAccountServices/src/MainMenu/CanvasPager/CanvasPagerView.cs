/*
 * Shows a "current / total" page label for a CanvasPager and moves between pages by an offset. It
 * subscribes in Awake, before any content arrives, and unsubscribes on destroy. Start hides the
 * view when there is at most one page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.MainMenu.CanvasPager
{
    public class CanvasPagerView : valrovia.ViewSystem.View
    {
        [SerializeField] private CanvasPager canvasPager;
        [SerializeField] private Text pageIndex;

        private void Awake()
        {
            canvasPager.onNewPage += RefreshIndexView;
            canvasPager.onNewTextContent += RefreshIndexView;
        }

        public override void Start()
        {
            base.Start();
            
            gameObject.SetActive(canvasPager.PagesCount > 1);
        }

        private void OnDestroy()
        {
            canvasPager.onNewPage -= RefreshIndexView;
            canvasPager.onNewTextContent -= RefreshIndexView;
        }

        /// <summary>
        /// Moving past either end changes nothing visible, because SetPage ignores out-of-range
        /// requests.
        /// </summary>
        public void IncrementPage(int _increment)
        {
            canvasPager.SetPage(canvasPager.CurrentPageIndex + _increment);
        }

        private void RefreshIndexView(CanvasPager _canvasPager)
        {
            // The display is 1-based: index 0 of 3 pages shows "1 / 3".
            pageIndex.text = $"{_canvasPager.CurrentPageIndex + 1} / {_canvasPager.PagesCount}";
        }
    }
}
