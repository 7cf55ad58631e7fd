/*
 * Shows a book one page or one two-page spread at a time and caches sprites by page number.
 * DisplayBookPages turns a page list into the keys of spriteCache, and the order in which those
 * keys are enumerated is then the reading order. Navigation moves an index through the key list,
 * pairs an even page with the next odd page, asks BookPageLoader for the textures, and shows each
 * cached sprite or a spinning loading icon. OnBookPageLoaderResultResource fills spriteCache from
 * the loader's events, and the icon's coroutine polls the cache until the sprite arrives. Init
 * must be called before any page is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Utilities;
using TalreLin.School.Products;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VALROVIA.WebCache;
using Zenject;

namespace TalreLin.School.Books
{
    public class BookViewer : MonoBehaviour
    {
        /// <summary>
        /// Invoked when the home button closes the viewer, before the panel is hidden.
        /// </summary>
        public UnityEvent Closed;

        #region Child Component Lookup Assignment
#pragma warning disable CS0649

        [Header("Dependencies")]
        [SerializeField]
        private RectTransform m_rootContainer;

        [SerializeField]
        private RectTransform m_pageContainer;
        [SerializeField]
        private HorizontalLayoutGroup m_pageLayoutGroup;

        [SerializeField]
        GameObject m_previous;
        [SerializeField]
        GameObject m_next;

        [SerializeField]
        GameObject m_previous10;
        [SerializeField]
        GameObject m_next10;

        [SerializeField]
        GameObject m_zoomSlider;

        [SerializeField]
        TimedButton m_homeButton;

        [SerializeField]
        private EventTrigger m_toggler;

        [Header("Parameters")]
        [SerializeField]
        private Sprite m_pageNotFound;
        public Sprite PageNotFound
        {
            get
            {
                return m_pageNotFound;
            }
        }
        [SerializeField]
        private Sprite m_loading;
        [SerializeField]
        private Color m_loadingColor;

        /// <summary>
        /// One spinning-icon coroutine per display slot: 0 for the left or single page, 1 for the
        /// right page. An entry is null when no icon is running.
        /// </summary>
        private readonly Coroutine[] m_loadingIconCoroutine = new Coroutine[2];
        /// <summary>
        /// m_uiShowed is the user's toggle for the controls, and the next and previous flags say
        /// whether a move in that direction is possible; RefreshUI combines the two.
        /// </summary>
        bool m_uiShowed = false;
        bool m_nextShowed = false;
        bool m_previousShowed = false;

        [Inject]
        private ProductInfo product;
#pragma warning restore CS0649
        #endregion

        /// <summary>
        /// A key with a null value means the page is listed but not loaded yet; the placeholder
        /// sprite marks a failed load.
        /// </summary>
        private readonly Dictionary<int, Sprite> spriteCache = new Dictionary<int, Sprite>();
        /// <summary>
        /// These hold the last pages requested for slots 1 and 2 by LoadTextureOfPage; int.MaxValue
        /// means none.
        /// </summary>
        private int m_LastPagePosInCache1 = int.MaxValue;
        private int m_LastPagePosInCache2 = int.MaxValue;
        private BookPageLoader mBookPageLoader;

        public void Init(BookPageLoader bookPageLoader)
        {
            // Unsubscribing stops results from an earlier loader from still landing in spriteCache
            // once a new loader is set.
            if(mBookPageLoader != null)
            {
                mBookPageLoader.OnResultResource -= OnBookPageLoaderResultResource;
            }

            mBookPageLoader = bookPageLoader;

            mBookPageLoader.OnResultResource += OnBookPageLoaderResultResource;
        }

        private void OnBookPageLoaderResultResource(string key, ResourceStatus status, Sprite page, object userData)
        {
            // userData must be the boxed page number, as LoadPage and LoadTextureOfPage pass it;
            // any other type makes this cast throw.
            int pageNumber = (int)userData;

            // A failed load stores the placeholder sprite, which ends that page's loading icon
            // just as a real page would.
            if (status == ResourceStatus.Cached)
                spriteCache[pageNumber] = page;
            else
                spriteCache[pageNumber] = m_pageNotFound;
        }

        private void Awake()
        {
            m_rootContainer.gameObject.SetActive(false);
        }

        // Use this for initialization
        private void Start()
        {
            m_pageContainer.GetChild(0).GetComponent<Image>().sprite = m_pageNotFound;
            m_pageContainer.GetChild(1).GetComponent<Image>().sprite = m_pageNotFound;

            // The right-hand slot stays hidden until a spread is shown.
            m_pageContainer.GetChild(1).gameObject.SetActive(false);
            // Create a new entry which has the PointerClick type
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;

            // A click on the toggler area flips the controls' visibility.
            entry.callback.AddListener((data) => {
                m_uiShowed = !m_uiShowed;
                RefreshUI();
            });

            m_toggler.triggers.Add(entry);
            m_homeButton.TimerEnd.AddListener(OnHomeButtonTimerEnd);
        }

        private void Close()
        {
            // Icon coroutines are stopped before the cache is emptied because Loading_Coroutine
            // indexes spriteCache and would throw once its page key is gone.
            ClearLoadingIconCoroutines();
            ClearSpriteCache(true);
            m_rootContainer.gameObject.SetActive(false);
        }

        private IEnumerator CloseNextFrame_Coroutine()
        {
            // Closed listeners run while the panel is still visible; Close hides it afterwards.
            Closed.Invoke();
            // The first WaitForEndOfFrame is when the frame actually ends and the seconde
            //  waits for everything else to happen, such as aknowledgement events.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Close();
        }

        private IEnumerator CloseDelayed_Coroutine(float delay)
        {
            Closed.Invoke();
            yield return new WaitForSeconds(delay);
            Close();
        }

        //----------------------------------------------------------------
        //				Open
        //----------------------------------------------------------------
        private void Open_Conditionnal() // Open normalement
        {
            // Opening only happens when the page container's parent is inactive, and it also turns
            // the controls on.
            if (!m_pageContainer.parent.gameObject.activeSelf)
            {
                m_rootContainer.gameObject.SetActive(true);
                m_uiShowed = true;
            }
        }

        public void LoadPage(int _page, int _slot)
        {
            if (_page < 0)
            {
                // The page is passed as userData, so the result handler stores this page under the
                // page number.
                throw new ArgumentException("Page number cannot be negative");
            }
            mBookPageLoader.DisplayBookPage(_page, _page);
        }

        void DisplayLoadingOnScreen(int _slot, int _page)
        {
            this.m_rootContainer.gameObject.SetActive(true);

            Image img = this.m_pageContainer.GetChild(_slot).GetComponent<Image>();
            img.sprite = m_loading;
            img.color = m_loadingColor;

            // The handle is kept so that navigation and closing can stop the spin and reset the
            // slot's rotation.
            m_loadingIconCoroutine[_slot] = StartCoroutine(Loading_Coroutine(_slot, _page));
        }

        private void DisplayPageNotFoundOnScreen(int _slot)
        {
            StopCoroutine(m_loadingIconCoroutine[_slot]);

            var panel = m_pageContainer.GetChild(_slot);
            panel.localRotation = Quaternion.identity;
            var page = panel.GetComponent<Image>();
            page.color = Color.white;
            page.sprite = m_pageNotFound;
        }

        private void DisplayPageContentOnScreen(Sprite _page, int _slot)
        {
            // A slot that showed a cached sprite directly never had an icon coroutine, so the
            // handle is checked before stopping it.
            if (m_loadingIconCoroutine[_slot] != null)
            {
                StopCoroutine(m_loadingIconCoroutine[_slot]);
                m_loadingIconCoroutine[_slot] = null;
            }

            var panel = m_pageContainer.GetChild(_slot);
            panel.localRotation = Quaternion.identity;
            var page = panel.GetComponent<Image>();
            page.color = Color.white;
            page.sprite = _page;

            UpdatePadding(_page.rect.size);
        }

        private void ClearSpriteCache(bool _DoClear)
        {
            List<int> keys = new List<int>(spriteCache.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                var s = spriteCache[keys[i]];
                // The placeholder's texture is shared by every failed page, so it is never
                // destroyed; a destroyed or null sprite is skipped.
                if (s != null && s.texture != null && s.texture != m_pageNotFound.texture)
                {
                    DestroyImmediate(s.texture);
                    spriteCache[keys[i]] = null;
                }
            }

            // With false the keys remain, now mapped to null, so the page list survives navigation
            // while every loaded texture is freed; with true the list itself is emptied.
            if (_DoClear)
            {
                spriteCache.Clear();
            }
            m_LastPagePosInCache1 = int.MaxValue;
            m_LastPagePosInCache2 = int.MaxValue;
        }

        private void ClearSpriteInCache(int which)
        {
            if (spriteCache.ContainsKey(which) && spriteCache[which] != null
                && spriteCache[which].texture != null && spriteCache[which].texture != m_pageNotFound.texture)
            {
                DestroyImmediate(spriteCache[which].texture);  // As Texture are resource, otherwise killing all page for ever
                spriteCache[which] = null;
            }
        }

        IEnumerator Loading_Coroutine(int idx, int _page)
        {
            Transform t = m_pageContainer.transform.GetChild(idx);

            while (true)
            {
                // Polled once per frame. The icon turns one degree each frame until the result
                // handler stores a sprite or the placeholder.
                if (spriteCache[_page] != null)
                {
                    t.localRotation = Quaternion.identity;
                    var page = t.GetComponent<Image>();
                    page.sprite = spriteCache[_page];
                    page.color = Color.white;

                    UpdatePadding(spriteCache[_page].rect.size);
                    break;
                }
                yield return new WaitForEndOfFrame();
                t.Rotate(0, 0, -1);
            }
        }

        private void DisplayBookPages_Internal(int _page1, int _page2 = int.MaxValue)
        {
            // int.MaxValue as the second page means a single page and also hides the right slot.
            bool doublePage = _page2 < int.MaxValue;
            this.m_pageContainer.GetChild(1).gameObject.SetActive(doublePage);
            if (spriteCache[_page1] == null)
            {
                this.DisplayLoadingOnScreen(0, _page1);
            }
            else
            {
                this.DisplayPageContentOnScreen(spriteCache[_page1], 0);
            }

            if (doublePage)
            {
                if (spriteCache[_page2] == null)
                {
                    this.DisplayLoadingOnScreen(1, _page2);
                }
                else
                {
                    this.DisplayPageContentOnScreen(spriteCache[_page2], 1);
                }
            }

        }

        private int m_pagePos = 0;
        private bool m_doublePage = false;

        public void DisplayBookPages(BookName _type, string _pagesFieldsConcat)
        {
            if (_type == BookName.Unknown)
            {
                throw new ArgumentException("Cannot display Unknown book's pages!");
            }

            Open_Conditionnal();
            this.mBookPageLoader.SetBook(_type);

            List<int> pages;
            // "all", in any letter case, lists every page in this book's manifest. An unparsable
            // printer code gives an empty list, after which navigation finds no page and loads
            // nothing.
            if (_pagesFieldsConcat.ToLowerInvariant() == "all")
            {
                pages = this.mBookPageLoader.GetAllPagesIdx();
            }
            else
            {
                try
                {
                    //special pages from the printer codes are extracted here!
                    pages = BookHelper.GetPagesFromPrinterCode(_pagesFieldsConcat);
                }
                catch
                {
                    pages = new List<int>();
                }
            }

            this.ClearSpriteCache(true);

            foreach (int page in pages)
            {
                // Duplicate pages, for example "3,3" or overlapping ranges, keep their first position.
                spriteCache[page] = null;
            }

            // Starting at -1 makes the first +1 step land on index 0. For pages 1 to 5 this shows
            // page 1 alone, then the spreads 2–3 and 4–5.
            m_pagePos = -1;
            m_doublePage = false;
            m_nextShowed = true;
            DisplayNextLoaded1();
            // Previous is forced off after the first step, and RefreshUI shows the controls at
            // once rather than after the delayed refresh.
            m_previousShowed = false;
            RefreshUI();
        }

        private void ClearLastSpriteInCache()
        {
            // Frees only the last pages requested through LoadTextureOfPage, then forgets them.
            if (m_LastPagePosInCache1 != int.MaxValue)
                ClearSpriteInCache(m_LastPagePosInCache1);
            if (m_LastPagePosInCache2 != int.MaxValue)
                ClearSpriteInCache(m_LastPagePosInCache2);
            m_LastPagePosInCache1 = m_LastPagePosInCache2 = int.MaxValue;
        }

        private void LoadTextureOfPage(int page, int pageSide)
        {
            // The page number doubles as userData so the result handler can file the sprite under
            // it.
            this.mBookPageLoader.DisplayBookPage(page, page);
            if (pageSide == 1)
            {
                m_LastPagePosInCache1 = page;
            }
            else
            {
                m_LastPagePosInCache2 = page;
            }
        }

        public void DisplayNextLoaded1()
        {
            // Every navigation control is hidden at once; the delayed refresh started in
            // DisplayNextLoaded_LL brings them back.
            m_next.SetActive(false);
            m_next10.SetActive(false);
            m_previous.SetActive(false);
            m_previous10.SetActive(false);
            m_zoomSlider.SetActive(false);
            DisplayNextLoaded_LL(1);
        }

        public void DisplayNextLoaded10()
        {
            m_next.SetActive(false);
            m_next10.SetActive(false);
            m_previous.SetActive(false);
            m_previous10.SetActive(false);
            m_zoomSlider.SetActive(false);
            DisplayNextLoaded_LL(10);
        }

        public void DisplayPreviousLoaded1()
        {
            m_next.SetActive(false);
            m_next10.SetActive(false);
            m_previous.SetActive(false);
            m_previous10.SetActive(false);
            m_zoomSlider.SetActive(false);
            DisplayNextLoaded_LL(-1);
        }

        public void DisplayPreviousLoaded10()
        {
            m_next.SetActive(false);
            m_next10.SetActive(false);
            m_previous.SetActive(false);
            m_previous10.SetActive(false);
            m_zoomSlider.SetActive(false);
            DisplayNextLoaded_LL(-10);
        }

        private void DisplayNextLoaded_LL(int Decalage)
        {
            ClearLoadingIconCoroutines();
            // The keys are copied before ClearSpriteCache(false), which rewrites the values but
            // keeps the keys.
            var pages = new List<int>(spriteCache.Keys);
            m_nextShowed = false;
            m_previousShowed = false;

            m_pagePos = m_pagePos + Decalage;
            // After a spread, a single forward step must pass over both of its pages.
            if (Decalage == 1 && m_doublePage)
                m_pagePos++;
            if (m_pagePos < 0)
                m_pagePos = 0;
            // An empty list leaves m_pagePos at -1 here, so neither display branch below runs.
            if (m_pagePos >= pages.Count)
                m_pagePos = pages.Count - 1;
            // Landing on the right half of a spread steps back to its even left page. For pages 1
            // to 5, moving back from the spread 4–5 reaches index 2, page 3, which is moved to
            // index 1 so that 2–3 is shown. The Image book never forms spreads.
            if (m_pagePos > 0 && pages[m_pagePos] % 2 == 1 && pages[m_pagePos - 1] == pages[m_pagePos] - 1 && this.mBookPageLoader.Book != BookName.Image)
                m_pagePos--;

            // Every texture loaded so far is destroyed before the new pages are requested.
            this.ClearSpriteCache(false);

            // A spread needs an even page followed directly in the list by the next number: 4 then
            // 5 pairs, but 4 followed by 6 shows 4 alone.
            if (pages.Count > m_pagePos + 1 && pages[m_pagePos] % 2 == 0 && pages[m_pagePos + 1] == pages[m_pagePos] + 1 && this.mBookPageLoader.Book != BookName.Image)
            {
                m_doublePage = true;
                this.LoadTextureOfPage(pages[m_pagePos], 1);
                this.LoadTextureOfPage(pages[m_pagePos + 1], 2);
                this.DisplayBookPages_Internal(pages[m_pagePos], pages[m_pagePos + 1]);
                m_nextShowed = pages.Count > m_pagePos + 2;
            }
            else if (m_pagePos >= 0 && pages.Count > m_pagePos)
            {
                m_doublePage = false;
                this.LoadTextureOfPage(pages[m_pagePos], 1);
                this.DisplayBookPages_Internal(pages[m_pagePos]);
                m_nextShowed = pages.Count > m_pagePos + 1;
            }

            // These checks override the flags set above: any index short of the last shows next,
            // except a spread whose right page is the last entry. For pages 1 to 5 at the spread
            // 4–5, the index is 3, which equals Count - 2, so next is hidden.
            if (m_pagePos < pages.Count - 1)
            {
                m_nextShowed = true;
            }

            if (m_pagePos == pages.Count - 2 && m_doublePage)
            {
                m_nextShowed = false;
            }

            if (m_pagePos > 0)
            {
                m_previousShowed = true;
            }

            // The controls come back 0.2 seconds later, using the flags just set.
            this.StartCoroutine(this.WaitAndRefreshUI(0.2f));
        }

        private IEnumerator WaitAndRefreshUI(float time)
        {
            yield return new WaitForSeconds(time);
            RefreshUI();
        }

        private void RefreshUI()
        {
            m_next.SetActive(m_uiShowed && m_nextShowed);
            m_previous.SetActive(m_uiShowed && m_previousShowed);
            m_next10.SetActive(m_uiShowed && m_nextShowed);
            m_previous10.SetActive(m_uiShowed && m_previousShowed);
            m_zoomSlider.SetActive(m_uiShowed);
            m_homeButton.gameObject.SetActive(m_uiShowed);
        }

        private void OnHomeButtonTimerEnd(TimedButton timedButton)
        {
            // Products whose name contains "Demo" close after 1.5 seconds; all others close after
            // two frame ends.
            if (product.Name.Contains("Demo"))
            {
                StartCoroutine(CloseDelayed_Coroutine(1.5f));
            }
            else
            {
                StartCoroutine(CloseNextFrame_Coroutine());
            }
        }

        private void ClearLoadingIconCoroutines()
        {
            if (m_loadingIconCoroutine[0] != null)
            {
                StopCoroutine(m_loadingIconCoroutine[0]);
                m_loadingIconCoroutine[0] = null;
                // The rotation is reset because the stopped spin may have left the slot tilted.
                m_pageContainer.GetChild(0).localRotation = Quaternion.identity;
            }

            if (m_loadingIconCoroutine[1] != null)
            {
                StopCoroutine(m_loadingIconCoroutine[1]);
                m_loadingIconCoroutine[1] = null;
                m_pageContainer.GetChild(1).localRotation = Quaternion.identity;
            }
        }

        private void UpdatePadding(Vector2 _pageSize)
        {
            if (m_doublePage)
            {
                Vector2 paneltSize = m_pageContainer.rect.size;
                // Two pages are scaled to the container's height. For example, 600×800 pages in a
                // 1600×1000 container give 600·2·1000/800 = 1500, so each side gets (100 >> 1) + 1
                // = 51 pixels of padding; a width larger than the container gets no padding.
                float resizedWidth = _pageSize.x * 2 * paneltSize.y / _pageSize.y;
                if (resizedWidth > paneltSize.x)
                {
                    m_pageLayoutGroup.padding = new RectOffset();
                }
                else
                {
                    int val = (((int)(paneltSize.x - resizedWidth) >> 1) + 1);
                    m_pageLayoutGroup.padding = new RectOffset(val, val, 0, 0);
                }
            }
            else
            {
                m_pageLayoutGroup.padding = new RectOffset();
            }
        }

        private void OnApplicationQuit()
        {
            // Stops an unfinished book download when the application quits.
            this.mBookPageLoader.AbortDownloadOnQuit();
        }
    }
}
