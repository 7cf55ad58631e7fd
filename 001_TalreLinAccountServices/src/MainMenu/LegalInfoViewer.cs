/*
 * Setting Header fetches the legal text for that header and pages it through the CanvasPager. Each
 * new content makes the viewer visible only when there is more than one page. Each page change
 * resets the layout group's position and rebuilds its layout at once, so the new page's size takes
 * effect in the same frame.
 */
using TalreLin.AccountServices.Legal;
using TalreLin.AccountServices.MainMenu.CanvasPager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.MainMenu
{
    public class LegalInfoViewer : valrovia.ViewSystem.View
    {
        [SerializeField] private CanvasPager.CanvasPager canvasPager;
        [SerializeField] private RectTransform verticalLayoutGroup;
        /// <summary>
        /// Marked optional for injection, so the serialized value stays when there is no binding;
        /// Refresh calls it on every Header change.
        /// </summary>
        [SerializeField] [InjectOptional] private LegalInformation legalInformation;

        private string header;
        private string legalInformationContent;

        public string Header
        {
            get => header;
            set
            {
                header = value;
                Refresh();
            }
        }

        private void Awake()
        {
            // onNewPage is only subscribed in Start. A Header set before Start updates visibility
            // but does not trigger the layout rebuild for the first page.
            canvasPager.onNewTextContent += OnNewText;
        }

        private void OnNewText(CanvasPager.CanvasPager _canvasPager)
        {
            SetVisible(_canvasPager.PagesCount > 1);
        }

        private void Start()
        {
            base.Start();
            canvasPager.onNewPage += RefreshLayout;
        }

        private void OnDestroy()
        {
            canvasPager.onNewPage -= RefreshLayout;
            canvasPager.onNewTextContent -= OnNewText;
        }

        protected void Refresh()
        {
            canvasPager.InitializeContent(legalInformation.GetLegalInfoContent(header));
        }

        private void RefreshLayout(CanvasPager.CanvasPager _canvasPager)
        {
            // The layout group is moved back to its anchor before the rebuild, so a new page
            // starts at its anchored position.
            verticalLayoutGroup.anchoredPosition = Vector2.zero;
            LayoutRebuilder.ForceRebuildLayoutImmediate(verticalLayoutGroup);
        }
    }
}
