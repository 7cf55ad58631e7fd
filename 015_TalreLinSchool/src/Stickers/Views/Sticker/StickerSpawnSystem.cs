/*
 * Builds sticker views from a StickerManager and spreads them across the pages of a MultiDesktop.
 * Initialize picks the stickers by type, then uses one of two paths. One places them in order and
 * opens a new desktop every elementsPerDesktop elements. The other groups them by their first
 * non-ignored tag and starts each group on its own desktop. Each view is set up for interaction
 * and movement, with an optional height limit and collection settings. About 0.2 seconds after
 * building, SetUpDesktops shows the first desktop, can remove layout groups, and stores each
 * view's current position as its drag origin.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Stickers.Components;

namespace TalreLin.School.Stickers.Views.Sticker
{
    using Sticker = TalreLin.School.Stickers.Sticker;

    public class StickerSpawnSystem : MonoBehaviour
    {
        [SerializeField] Views.Desktop.MultiDesktop multiDesktop;
        [SerializeField] Views.Desktop.Container desktopPrefab;
        [SerializeField] int elementsPerDesktop = 12;
        [SerializeField] bool elementInteractable = true;
        [SerializeField] bool elementMoveEnabled = true;
        [SerializeField] bool elementMoveResetToStart = true;
        [SerializeField] StickerType stickerType;
        [SerializeField] List<StickerType> stickerTypes;
        [SerializeField] bool elementTagClassified = true;
        [SerializeField] StickerViewManager stickerViewManager;
        [SerializeField] List<StickerBundle> stickerBundles;
        [SerializeField] string stickerBundlePath;
        [SerializeField] List<string> elementTagClassifiedIgnore;
        [SerializeField] bool elementCollectionAutoFill = true;
        [SerializeField] bool elementCollectionPreventRemove = true;
        [SerializeField] bool elementHeightConstrained = false;
        [SerializeField] float elementMaxHeight = 120.0f;
        [SerializeField] List<string> elementMaxHeightTagExceptions = new List<string>(){ "Background" };
        [SerializeField] bool keepLayout;
        [SerializeField] bool initializeAtStart = true;
        /// <summary>
        /// Optional injection. If it is still null when Initialize runs, a new manager is built
        /// from stickerBundles.
        /// </summary>
        [InjectOptional] StickerManager stickerManager = null;

        public StickerManager StickerManager
        {
            get { return stickerManager; }
            set { stickerManager = value; }
        }

        /// <summary>
        /// When initializeAtStart is false, nothing is built until a caller runs Initialize, for
        /// example after assigning StickerManager.
        /// </summary>
        void Start()
        {
            if (initializeAtStart)
            {
                Initialize();
            }
        }

        public void Initialize()
        {
            // Bundles are added only to a manager created here; an injected or assigned manager is
            // used as it is.
            if (stickerManager == null)
            {
                stickerManager = new StickerManager();
                stickerBundles.ForEach(bundle => stickerManager.AddStickerBundle(bundle));
            }

            // A non-empty stickerTypes list overrides stickerType. With the list {A, B}, stickers
            // of type A or B are kept and stickerType is ignored.
            IEnumerable<Sticker> stickers = stickerTypes.Count > 0 ? stickerManager.Stickers.Where(s => stickerTypes.Contains(s.Type)) : stickerManager.Stickers.Where(s => s.Type == stickerType);
            if (elementTagClassified)
            {
                GenerateStickersClassified(stickers);
            }
            else
            {
                GenerateStickers(stickers);
            }
        }

        /// <summary>
        /// Keeps the filter's order and does not remove duplicates. The MultiDesktop is made
        /// non-interactable while views are added, then its earlier state is restored.
        /// </summary>
        void GenerateStickers(IEnumerable<Sticker> stickers)
        {
            bool multiDesktopInteractable = multiDesktop.GetInteractable();
            multiDesktop.SetInteractable(false);
            int desktopIndex = 0;
            int elementIndex = 0;
            Desktop.Container desktop = multiDesktop.GetDesktop(desktopIndex);
            // Count and ElementAt re-enumerate the lazy Where query, so the filter runs again on
            // each pass.
            for (int i = 0, length = stickers.Count(); i < length; ++i)
            {
                Sticker sticker = stickers.ElementAt(i);

                StickerView stickerInstantiated = stickerViewManager.CreateStickerInstanceView(sticker);
                stickerInstantiated.SetInteractable(elementInteractable);
                stickerInstantiated.Element.Movable.enabled = elementMoveEnabled;
                stickerInstantiated.Element.Movable.dragResetToOrigin = elementMoveResetToStart;
                stickerInstantiated.Element.Movable.dragResetToFirstOrigin = elementMoveResetToStart;
                desktop.Add(stickerInstantiated.Element);

                ++elementIndex;

                // Scales down only images taller than elementMaxHeight and keeps their aspect
                // ratio. With height 240 and max 120, the ratio is 2, becomes 0.5, and the image
                // is set to half its width and height. Background-type stickers are never
                // constrained.
                if (elementHeightConstrained && sticker.Type != StickerType.Background)
                {
                    Image image = stickerInstantiated.GetComponentInChildren<Image>();
                    float ratio = image.rectTransform.rect.height / elementMaxHeight;
                    if (ratio > 1.0f)
                    {
                        ratio = 1.0f / ratio;
                        image.rectTransform.sizeDelta = new Vector2(image.rectTransform.rect.width * ratio, image.rectTransform.rect.height * ratio);
                    }
                }

                StickerCollection stickerCollection = sticker.GetComponent<StickerCollection>();
                // The cast assumes that a sticker with a StickerCollection component gets a
                // StickerCollectionView from CreateStickerInstanceView.
                if (stickerCollection)
                {
                    StickerCollectionView stickerCollectionView = stickerInstantiated as StickerCollectionView;
                    stickerCollectionView.SetPreventElementRemove(elementCollectionPreventRemove);
                    // Only this path halves the element scale inside Background-tagged
                    // collections; the classified path does not.
                    if (sticker.Tags.Contains("Background"))
                    {
                        stickerCollectionView.Container.SetElementScale(0.5f);
                    }
                    if (elementCollectionAutoFill)
                    {
                        stickerViewManager.StickerCollectionAutoFill(stickerCollection, stickerCollectionView);
                    }
                }

                // A new desktop opens only when the current one is full and more stickers remain,
                // so there is no empty last page. With 12 per desktop, 25 stickers give pages of
                // 12, 12 and 1, while 24 give two pages.
                if (elementIndex == elementsPerDesktop && i < stickers.Count() - 1)
                {
                    elementIndex = 0;
                    desktop = Instantiate(desktopPrefab);
                    multiDesktop.Add(desktop, false);
                }
            }
            multiDesktop.SetInteractable(multiDesktopInteractable);
            // Invoke finds SetUpDesktops by name, so renaming that method breaks this call without
            // a compile error.
            Invoke("SetUpDesktops", .2f);
        }

        void GenerateStickersClassified(IEnumerable<Sticker> stickers)
        {
            Dictionary<string, List<Sticker>> stickersClassified = new Dictionary<string, List<Sticker>>();
            // Stops a sticker object that appears more than once in the input from getting more
            // than one view.
            Dictionary<Sticker, bool> alreadySticked = new Dictionary<Sticker, bool>();
            foreach (Sticker sticker in stickers)
            {
                if (!alreadySticked.ContainsKey(sticker))
                {
                    alreadySticked.Add(sticker, true);
                    string stickerTag = GetFirstUnignoredStickerTag(sticker);
                    if (!stickersClassified.ContainsKey(stickerTag))
                    {
                        stickersClassified[stickerTag] = new List<Sticker>();
                    }
                    stickersClassified[stickerTag].Add(sticker);
                }
            }

            int desktopIndex = 0;
            int elementIndex = 0;
            Desktop.Container desktop = multiDesktop.GetDesktop(desktopIndex);
            foreach (System.Collections.Generic.KeyValuePair<string, List<Sticker>> stickersPair in stickersClassified)
            {
                // Null either because GetDesktop(0) returned nothing or because the previous group
                // finished. Only the first group can reuse the existing first desktop.
                if (desktop == null)
                {
                    desktop = Instantiate(desktopPrefab);
                    multiDesktop.Add(desktop, false);
                }
                List<Sticker> stickersByTag = stickersPair.Value;
                // The per-desktop count restarts for each tag group.
                elementIndex = 0;
                for (int i = 0; i < stickersByTag.Count; i++)
                {
                    Sticker sticker = stickersByTag[i];
                    StickerView stickerInstantiated = stickerViewManager.CreateStickerInstanceView(sticker);
                    stickerInstantiated.SetInteractable(elementInteractable);
                    stickerInstantiated.Element.Movable.enabled = elementMoveEnabled;
                    stickerInstantiated.Element.Movable.dragResetToOrigin = elementMoveResetToStart;
                    stickerInstantiated.Element.Movable.dragResetToFirstOrigin = elementMoveResetToStart;
                    desktop.Add(stickerInstantiated.Element);

                    ++elementIndex;

                    if (elementHeightConstrained && sticker.Type != StickerType.Background)
                    {
                        Image image = stickerInstantiated.GetComponentInChildren<Image>();
                        float ratio = image.rectTransform.rect.height / elementMaxHeight;
                        if (ratio > 1.0f)
                        {
                            ratio = 1.0f / ratio;
                            image.rectTransform.sizeDelta = new Vector2(image.rectTransform.rect.width * ratio, image.rectTransform.rect.height * ratio);
                        }
                    }

                    StickerCollection stickerCollection = sticker.GetComponent<StickerCollection>();
                    if (stickerCollection)
                    {
                        StickerCollectionView stickerCollectionView = stickerInstantiated as StickerCollectionView;
                        stickerCollectionView.SetPreventElementRemove(elementCollectionPreventRemove);
                        if (elementCollectionAutoFill)
                        {
                            stickerViewManager.StickerCollectionAutoFill(stickerCollection, stickerCollectionView);
                        }
                    }

                    // Same full-page rule as in GenerateStickers, applied within one tag group.
                    if (elementIndex == elementsPerDesktop && i < stickersByTag.Count - 1)
                    {
                        elementIndex = 0;
                        desktop = Instantiate(desktopPrefab);
                        multiDesktop.Add(desktop, false);
                    }
                }
                // Forces the next tag group onto a fresh desktop, even when this one has room
                // left.
                desktop = null;
            }

            // Unlike GenerateStickers, this path does not toggle the MultiDesktop's interactable
            // state.
            Invoke("SetUpDesktops", .2f);
        }

        /// <summary>
        /// Returns the first tag, in the sticker's own order, that is not in
        /// elementTagClassifiedIgnore. With tags {"Animal", "Red"} and "Animal" ignored, the result
        /// is "Red". With no tags, or all tags ignored, it returns "Sticker".
        /// </summary>
        string GetFirstUnignoredStickerTag(Sticker sticker)
        {
            foreach (string stickerTag in sticker.Tags)
            {
                if (!elementTagClassifiedIgnore.Contains(stickerTag))
                {
                    return stickerTag;
                }
            }
            return "Sticker";
        }

        /// <summary>
        /// Without keepLayout, the first LayoutGroup on or under each desktop is destroyed, so it
        /// stops placing elements. Origins are then taken from every view listed by
        /// stickerViewManager, not only from the views built here.
        /// </summary>
        void SetUpDesktops()
        {
            multiDesktop.GoToDesktop(0);
            if (!keepLayout)
            {
                multiDesktop.Desktops.ForEach(d => Destroy(d.gameObject.GetComponentInChildren<LayoutGroup>()));
            }
            foreach (StickerView stickerView in stickerViewManager.StickerViews)
            {
                stickerView.Element.Movable.SetOrigin(stickerView.transform.position, elementMoveResetToStart);
            }
        }
    }
}
