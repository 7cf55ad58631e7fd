/*
 * Splits a text into chunks of at most maxCharacterPage characters and shows one chunk at a time
 * in a Text. InitializeContent rebuilds the pages, fires onNewTextContent, then shows page 0 and
 * fires onNewPage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.MainMenu.CanvasPager
{
    public class CanvasPager : MonoBehaviour
    {
        [SerializeField] private int maxCharacterPage = 1500;

        [SerializeField] private Text textContainer;

        public Action<CanvasPager> onNewTextContent;
        public Action<CanvasPager> onNewPage;
        
        public int CurrentPageIndex { get; private set; }
        
        private string content;
        private readonly List<string> pages = new List<string>();
        
        public int PagesCount => pages.Count;
        
        public void InitializeContent(string content)
        {
            this.content = content;

            BuildPages();
            onNewTextContent?.Invoke(this);
            SetPage(0);
        }

        private void BuildPages()
        {
            pages.Clear();

            var whatToAdd = content;

            // For example, 3200 characters with the default 1500 give pages of 1500, 1500 and 200
            // characters. Splits can fall mid-word, and empty content gives no pages.
            while (whatToAdd.Length > 0)
            {
                var length = Mathf.Min(maxCharacterPage, whatToAdd.Length);

                var newPage = whatToAdd.Substring(0, length);
                
                pages.Add(newPage);
                whatToAdd = whatToAdd.Remove(0, newPage.Length);
            }
        }

        public void SetPage(int _index)
        {
            // An out-of-range index is clamped but not shown. With 3 pages, SetPage(5) sets the
            // index to 2 and leaves the text and onNewPage untouched. With no pages, Clamp(0, 0,
            // -1) gives -1, so nothing is shown.
            CurrentPageIndex = Mathf.Clamp(_index, 0, pages.Count - 1);

            if (CurrentPageIndex == _index)
            {
                textContainer.text = pages[CurrentPageIndex];
                onNewPage?.Invoke(this);
            }
        }
    }
}
