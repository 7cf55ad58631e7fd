/*
 * Drives the hub's book screen. On Start it loads the product's book list, builds a Manifest of
 * page keys and URIs, creates a BookPageLoader over that manifest, and loads the ScBookDisplayer
 * scene additively to find the BookViewer. Init wires the teacher-mode book-list trigger and the
 * screen builder that ConstructBookList uses to show one card per book. Downloads, of all books or
 * one, run through the page loader while a coroutine mirrors the operation's progress and failures
 * on progressBar and raises OnDownloadProgress. SetVignette fills card thumbnails: it waits for
 * the manifest, the loader and the viewer, then loads a page sprite or falls back to PageNotFound.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.ScreenCreation;
using VALROVIA.Glocalization;
using VALROVIA.Persistence;
using Zenject;
using UniRx;
using UnityEngine.SceneManagement;

namespace TalreLin.School.Books
{
    public class BookMenu : ScreenViewList
    {
        /// <summary>
        /// Receives true when the requested page sprite was found and false when the PageNotFound
        /// fallback was used.
        /// </summary>
        public delegate void CallbackType(bool _found);
        /// <summary>
        /// Supplies the page number to show; it is called only after the manifest has loaded, so it
        /// may query the manifest.
        /// </summary>
        public delegate int ManifestPreInitCallback();
        
        [Inject] private LocaleManager localeManager;
        [Inject] private Products.ProductInfo productInfo;
        [Inject(Id = "App")]
        private IFullDataStorage dataStorage;
        
        private BookInfoFetcher bookInfoFetcher;
        private Manifest manifest;
        private BookPageLoader bookPageLoader;
        private BookViewer viewer;
        /// <summary>
        /// Cached copy of manifest.Loaded, read by SetVignetteWhenReadyCoroutine; once it is true,
        /// later vignette requests skip the wait.
        /// </summary>
        private bool manifestLoaded;

        /// <summary>
        /// Raised as download progress advances, once more at completion, and after ClearCache.
        /// </summary>
        public UnityEvent OnDownloadProgress;
        
        [SerializeField]
        private Image progressBar;

        /// <summary>
        /// Captured in Start so each new download can reset the bar after errorColor was applied.
        /// </summary>
        private Color initialDownloaderBarColor;
        private Color initialDownloaderBarColor2;
        
        [SerializeField]
        private Button clearCache;
        [SerializeField]
        private Color errorColor;
        [SerializeField]
        private Text errors;
        
        /// <summary>
        /// Order matters: the fetcher must be initialized before the manifest reads its books, and
        /// the page loader is built over that manifest. The viewer scene loads last and receives
        /// the loader when it is ready.
        /// </summary>
        private void Start()
        {
            initialDownloaderBarColor = progressBar.color;

            bookInfoFetcher = new BookInfoFetcher(productInfo, dataStorage, localeManager);
            bookInfoFetcher.Initialize();
            
            manifest = Manifest.CreateFromBookInfoFetcher(bookInfoFetcher, forceRefresh: false);

            bookPageLoader = CreatePageLoader();

            StartCoroutine(LoadBookScene_Coroutine());
        }

        private BookPageLoader CreatePageLoader()
        {
            // A product name containing "Demo" (case-sensitive) makes the loader use streaming
            // assets.
            var streamingAssets = productInfo.Name.Contains("Demo");
            return CreatePageLoader(manifest, streamingAssets, this);
        }

        private BookPageLoader CreatePageLoader(Manifest manifest, bool streamingAssets, MonoBehaviour monoBehaviour)
        {
            return new BookPageLoader(manifest, streamingAssets, monoBehaviour);
        }

        [SerializeField] private EventTrigger bookListTrigger;
        [SerializeField] private RectTransform bookListContainer;
        [SerializeField] private ScrollRect bookListScrollRect;

        private ActivityScreenBuilder screenBuilder;

        /// <summary>
        /// Must run before the book-list trigger is clicked, because ConstructBookList relies on
        /// screenBuilder. The trigger shows only in teacher mode with ShowProfBooks set, and the
        /// stored handler keeps that rule whenever teacher mode toggles.
        /// </summary>
        public void Init(HubConfig config)
        {
            bookListTrigger.gameObject.SetActive(teacherMode.Active && config.ShowProfBooks);
            addedOnProfModChange = (activated) => bookListTrigger.gameObject.SetActive(activated && config.ShowProfBooks);
            teacherMode.onTeacherModeChanged += addedOnProfModChange;

            IViewInstantiator instantiator = new SimpleViewInstantiator();
            instantiator.Init(
                instantiator: this.instantiator,
                container: bookListContainer,
                parentScroll: bookListScrollRect,
                title: null
            );
            
            screenBuilder = new ActivityScreenBuilder(
                activityViewManager: this.activityManager,
                viewInstantiator: instantiator,
                presets: settings,
                screenType: StatusInfo.FromPath.AllBookInDefaultConfigList,
                onExit: () =>
                {
                    // Saves the list's scroll position so ConstructBookList can restore it next
                    // time.
                    status.AllBookInDefaultConfigListScroll = bookListScrollRect.verticalNormalizedPosition;
                }
            );
            
            InitTriggers();
        }

        private void InitTriggers()
        {
            var triggerEntry = new EventTrigger.Entry();
            triggerEntry.eventID = EventTriggerType.PointerClick;
            triggerEntry.callback.AddListener(
                (data) => { navigator.ChangeScreen(ScreenType.CompleteBooks, -1, ConstructBookList, false); });
            bookListTrigger.triggers.Add(triggerEntry);
        }
        
        private void ShowException(Exception exception)
        {
            ShowError(exception.Message);
        }
 
        private void ShowError(string message)
        {
            errors.gameObject.SetActive(true);
            errors.text = message;
        }
        
        /// <summary>
        /// Polls once per frame until the additive load finishes; if no BookViewer is found, viewer
        /// stays null and DisplayBookPages only logs an error.
        /// </summary>
        private IEnumerator LoadBookScene_Coroutine()
        {
            var loading = SceneManager.LoadSceneAsync("ScBookDisplayer", LoadSceneMode.Additive);

            while (!loading.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            
            viewer = FindObjectOfType<BookViewer>();
            
            if (viewer != null)
            {
                viewer.Init(bookPageLoader);
            }
        }

        /// <summary>
        /// _pagesFieldsConcat goes to the viewer unchanged; LaunchBookDisplayer sends either "All"
        /// or the card's configuration name.
        /// </summary>
        public void DisplayBookPages(BookName _bookName, string _pagesFieldsConcat)
        {
            if (_bookName == BookName.Unknown)
            {
                throw new ArgumentException("Cannot display Unknown " +
                                            "book!");
            }
            if (viewer == null)
            {
                Debug.LogError("BookReader scene not fully loaded");
                return;
            }

            viewer.DisplayBookPages(_bookName, _pagesFieldsConcat);
        }

        public int GetFirstIndexOf(BookName _book)
        {
            return manifest.GetFirstIndexOf(_book);
        }

        /// <summary>
        /// Forces a new fetch and a fresh manifest, then rebuilds the page loader, which holds the
        /// manifest, before downloading.
        /// </summary>
        public void DownloadAllBooks()
        {
            bookInfoFetcher.Initialize(forceRefresh: true);
            
            manifest = Manifest.CreateFromBookInfoFetcher(bookInfoFetcher, forceRefresh: true);
            
            clearCache.interactable = false;

            VALROVIA.WebCache.RegisterOperation asyncOP = null;

            var bookNames = bookInfoFetcher.GetAllBookName();
            if (bookNames == null || !bookNames.Any())
            {
                ShowError("No books to download!");
                return;
            }

            // Must come after the manifest is rebuilt, because the old loader still references the
            // previous manifest.
            RefreshBookViewerComponents();
            
            // asyncOP keeps the operation returned for the last book, so both coroutines below
            // follow that operation.
            foreach (var book in bookNames)
            {
                asyncOP = bookPageLoader.DownloadBook(book);
            }
                
            StartCoroutine(DisplayProgressBarCoroutine(asyncOP));
            // Rebuilds the book cards once that operation finishes, or at once if it is null.
            StartCoroutine(RefreshBookActivityCards(new WaitUntil(() => asyncOP == null || asyncOP.IsDone)));
        }

        private void RefreshBookViewerComponents()
        {
            bookPageLoader = CreatePageLoader();
            
            if (viewer != null)
            {
                viewer.Init(bookPageLoader);
            }
        }
        
        private IEnumerator RefreshBookActivityCards(WaitUntil until)
        {
            yield return until;
            ConstructBookList();
        }

        public void DownloadOneBook(BookName bookName)
        {
            // The button stays disabled during the download; DisplayProgressBarCoroutine
            // re-enables it at the end, or straight away for a null operation.
            clearCache.interactable = false;

            var asyncOP = bookPageLoader.DownloadBook(bookName);
            // We do not need to await the coroutine, since it only fills a progress bar
            StartCoroutine(DisplayProgressBarCoroutine(asyncOP));
        }

        /// <summary>
        /// A null operation re-enables the clear-cache button and ends the coroutine before the
        /// loop below.
        /// </summary>
        private IEnumerator DisplayProgressBarCoroutine(VALROVIA.WebCache.RegisterOperation asyncOP)
        {
            if (asyncOP == null)
            {
                clearCache.interactable = true;
                yield break;
            }
            
            progressBar.fillAmount = 0;
            progressBar.color = initialDownloaderBarColor;
            progressBar.raycastTarget = false;
            errors.gameObject.SetActive(false);
            float oldProgression = 0;
            while(!asyncOP.IsDone)
            {
                yield return new WaitForEndOfFrame();
                var failures = asyncOP.Failure;
                // Fraction done, cast to float to avoid integer division; 30 of 120 gives 0.25.
                var progression = (float)asyncOP.Progression / asyncOP.Total;

                if (failures > 0)
                {
                    progressBar.color = errorColor;
                    errors.gameObject.SetActive(true);
                    // Shows the running failure count followed by the localized errors label; the
                    // bar keeps errorColor for the rest of this download.
                    errors.text = failures + " " + LegacyLocalizationManager.Get("Gym.Settings.Errors");
                }
                progressBar.fillAmount = progression;
                // Fires only after a gain of more than 0.1 since the last call: readings of 0.05,
                // 0.12, 0.20 and 0.25 fire at 0.12 and 0.25.
                if(progression - oldProgression > 0.1f)
                {
                    oldProgression = progression;
                    OnDownloadProgress.Invoke();
                }
            }

            progressBar.fillAmount = 1f;
            OnDownloadProgress.Invoke();

            clearCache.interactable = true;
            progressBar.raycastTarget = true;
            Debug.Log("DownLoad complete!");
        }

        /// <summary>
        /// Fires OnDownloadProgress so listeners refresh after the cache is emptied.
        /// </summary>
        public void ClearCache()
        {
            bookPageLoader.ClearCache();
            
            OnDownloadProgress.Invoke();
        }

        public void SetVignette(BookName _type,
                                ManifestPreInitCallback _pageAssigner,
                                Image _toAssign,
                                CallbackType _callback = null)
        {
            if (_type == BookName.Unknown)
            {
                throw new ArgumentException("Cannot get Unknown book vignette!");
            }

            // Read here so the coroutine can hand the PageNotFound sprite to the releaser; for an
            // image without one, the coroutine later only logs an error.
            var memReleaser = _toAssign.GetComponent<VignetteMemoryReleaser>();

            StartCoroutine(SetVignetteWhenReadyCoroutine(_type, _pageAssigner, _toAssign, memReleaser, _callback));
        }

        private IEnumerator SetVignetteWhenReadyCoroutine(BookName _type,
                                                          ManifestPreInitCallback _pageAssigner,
                                                          Image                   _toAssign,
                                                          VignetteMemoryReleaser  releaser,
                                                          CallbackType            _callback)
        {
            // The first check comes after one frame, then every frame until the manifest reports
            // Loaded.
            while(!manifestLoaded)
            {
                yield return new WaitForEndOfFrame();
                manifestLoaded = manifest.Loaded;
            }

            // Called only now, because the assigner may call GetFirstIndexOf on the manifest.
            var pageIndex = _pageAssigner();
            
            // Shows the placeholder, or no sprite yet, while the page loads.
            _toAssign.sprite = (viewer != null ? viewer.PageNotFound : null);

            while (bookPageLoader == null)
            {
                yield return new WaitForEndOfFrame();
            }
            
            // We do not need to await the coroutine, because we need to watch the progression of the coroutine below
            var bookFetcher = bookPageLoader.LoadSpritePage(_type, pageIndex, null);

            // Steps LoadSpritePage by hand and hands each yielded value to Unity, so its waits
            // still run while this coroutine keeps the enumerator to read the result.
            while (bookFetcher.MoveNext())
            {
                yield return bookFetcher.Current;
            }
            
            // Follows Current through enumerators left as the last yielded value and takes the
            // innermost Current as the result; anything that is not a Sprite becomes null.
            while (bookFetcher.Current is IEnumerator nested)
                bookFetcher = nested;
            
            var page = bookFetcher.Current as Sprite;

            // Without a page, waits for the viewer, because its PageNotFound sprite is the
            // fallback.
            while (page == null && viewer == null)
            {
                yield return new WaitForEndOfFrame();
            }

            var found = page != null;

            if (viewer != null)
            {
                if (releaser)
                {
                    releaser.Init(viewer.PageNotFound);
                }
                else
                {
                    Debug.LogError("Using SetVignette on image without memory release mechanism!!");
                }
            }
            
            if (!found)
            {
                while (viewer == null)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            page = page ?? viewer.PageNotFound;

            // Unity's null check also catches an image destroyed during the waits; the callback
            // runs only when the sprite was assigned.
            if(_toAssign!=null)
            {
                _toAssign.sprite = page;
                _callback?.Invoke(found);
            }
        }

        /***************************
         * SCREEN BUILDER SECTION  *
         ***************************/
        
        public void ConstructBookList()
        {
            // Creates one card per book, each with configuration "All" and tracking disabled; the
            // coroutine then restores the saved scroll position.
            screenBuilder.Create(
                activities: bookInfoFetcher.GetAllBookName().Select((book) => new ActivityInfo(
                    name: BookHelper.GetBookName(book), configuration: "All",
                    advancementType: ActivityAdvancementType.Basic,
                    toolType: ActivityToolType.Book, trackingMode: ActivityTrackingMode.Disabled,
                    null
                ))
            );
            
            StartCoroutine(
                UpdateResizingAtEndOfFrame(
                    bookListContainer.gameObject,
                    bookListScrollRect,
                    status.AllBookInDefaultConfigListScroll
                )
            );
        }
        
        public void LaunchBookDisplayer(IActivityInfo activityInfo)
        {
            var config = activityInfo.ConfigurationName;
            
            // "undefined" in any letter case is treated as the whole book.
            if (config.ToLowerInvariant() == "undefined")
                config = "All";

            DisplayBookPages(BookHelper.GetBookType(activityInfo.Name), config);
        }

        public void CompleteBookConfiguration(IActivityInfo activityInfo, CardConfigurator configurator)
        {
            setBookDownloadable = true;
            var bookName = BookHelper.GetBookType(activityInfo.Name);

            configurator.IconImage.preserveAspect = true;
            
            // Takes the leading digits of the configuration name: "12-15" gives "12", and a name
            // starting with a letter gives an empty string.
            string firstPage = new string(activityInfo.ConfigurationName.TakeWhile(char.IsDigit).ToArray()); 

            SetVignette(
                _type: BookHelper.GetBookType(activityInfo.Name),
                _pageAssigner: () =>
                {
                    // "all" in any case shows the book's first manifest page; otherwise the digits
                    // are parsed with TryParse, which yields 0 when there are none.
                    if (activityInfo.ConfigurationName.ToLowerInvariant() == "all")
                        return GetFirstIndexOf(bookName);
                    
                    int.TryParse(firstPage, out int index);
                    return index;
                },
                _toAssign: configurator.IconImage,
                _callback: (bookWasFound) =>
                {
                    if (!bookWasFound)
                    {
                        configurator.OverlayText = LegacyLocalizationManager.Get("Gym.Hub.NotDownloaded");

                        var configuratorTrigger = configurator.GetComponent<EventTrigger>();
                        
                        // Removes the existing PointerUp handlers so the card no longer opens the
                        // book, then adds one that downloads only this book.
                        configuratorTrigger.triggers.RemoveAll(entry => entry.eventID == EventTriggerType.PointerUp);
                        
                        if (setBookDownloadable)
                        {
                            var downloadEntry = new EventTrigger.Entry
                            {
                                eventID = EventTriggerType.PointerUp
                            };
                            downloadEntry.callback.AddListener((data) => DownloadOneBook(bookName));
                            configuratorTrigger.triggers.Add(downloadEntry);
                        }
                    }
                }
            );
        }
    }
}
