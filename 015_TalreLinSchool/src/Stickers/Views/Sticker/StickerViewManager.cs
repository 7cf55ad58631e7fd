/*
 * Creates and tracks the on-screen views for saved sticker instances on a multi-page desktop, and
 * keeps those instances in step with what the user does to the views. Start subscribes to desktop
 * events and, when enabled, builds a view for every saved instance. CreateStickerView is where
 * each view is built, set up for its sticker type and registered in the parallel lists and lookup
 * maps. Desktop and view callbacks write position, parent, sibling order, flip and background
 * choices back into the instances and save them through StickerInstanceManager. Collection
 * completion and app stickers run longer coroutines that lock input and animate rewards, or that
 * launch an external app or another scene.
 */
using TalreLin.Zenject.SceneContextHierarchy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Products;
using TalreLin.School.Stickers.Components;
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Stickers.Views.Movable;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Core;
using Zenject;

namespace TalreLin.School.Stickers.Views.Sticker
{
    using Sticker = TalreLin.School.Stickers.Sticker;
    using Ease = VALROVIA.Core.Math.Ease;

    public class StickerViewManager : MonoBehaviour
    {
        [Inject] public StickerManager StickerManager { get; set; }
        [Inject] StickerInstanceManager StickerInstanceManager { get; set; }

        /// <summary>
        /// Each manager gets a chance in CreateStickerView to build or replace the view for an
        /// instance through a ref parameter, before the default prefab for the sticker type is
        /// used.
        /// </summary>
        [Inject] List<IStickerViewComponentManager> stickerViewComponentManagers;

        [Header("Parameters")]
		[SerializeField] bool preventMultipleStickerOpen = true;
        /// <summary>
        /// Image scale factors passed to SetImageScaleFactor for each sticker type; background
        /// stickers get none.
        /// </summary>
        [SerializeField] float normalStickerScaleFactor = 0.6f;
        [SerializeField] float appStickerScaleFactor = 0.6f;
        [SerializeField] float collectionStickerScaleFactor = 0.5f;
        /// <summary>
        /// When true, Start builds views for every stored instance.
        /// </summary>
        [SerializeField] bool loadStickersAtStart = true;

        [Inject] ProductEnvironmentSettings productEnvironmentSettings;

        [Inject] ISceneContextLoader sceneManager;

        /// <summary>
        /// Kept index-aligned with stickerViews: CreateStickerView appends to both together, and
        /// UpdateSpatialInfo and LoadStickerInstanceViews pair entries by index, so the two lists
        /// may only change in step.
        /// </summary>
        readonly List<StickerInstance> stickerViewInstances = new List<StickerInstance>();
		/// <summary>
		/// Finds the instance behind a view from its transform, which is what the desktop callbacks
		/// hand back.
		/// </summary>
		readonly Dictionary<Transform, StickerInstance> stickerViewInstanceMap = new Dictionary<Transform, StickerInstance>();

		/// <summary>
		/// Maps an instance UniqueId to its view; collections are found here when nested stickers
		/// are restored by ParentId.
		/// </summary>
		readonly Dictionary<string, StickerView> stickerIdMap = new Dictionary<string, StickerView>();

        readonly List<StickerView> stickerViews = new List<StickerView>();
        /// <summary>
        /// Type-specific subsets of stickerViews, filled by CreateStickerView and used to close or
        /// collapse other stickers and to handle backgrounds.
        /// </summary>
        readonly List<StickerBackgroundView> stickerBackgroundViews = new List<StickerBackgroundView>();
        readonly List<StickerCollectionView> stickerCollectionViews = new List<StickerCollectionView>();
        readonly List<StickerAppView> stickerAppViews = new List<StickerAppView>();

        [Header("Dependencies")]
        [SerializeField] Desktop.MultiDesktop multiDesktop;
        [SerializeField] StickerView stickerViewPrefab;
        [SerializeField] StickerCollectionView stickerCollectionViewPrefab;
        [SerializeField] StickerAppView stickerAppViewPrefab;
        [SerializeField] StickerBackgroundView stickerBackgroundViewPrefab;

        /// <summary>
        /// When false, SaveStickerInstances writes nothing, and OnDestroy removes the instances
        /// this manager created views for.
        /// </summary>
        [SerializeField] bool saveStickers;
        
        /// <summary>
        /// Stickers carrying any of these tags are never shown flipped and do not flip on tap.
        /// </summary>
        [SerializeField] List<string> stickerFlipExceptionTags;

        /// <summary>
        /// Optional binding: without it, launching an external app sticker does nothing.
        /// </summary>
        [InjectOptional] ExternalApplicationLauncher externalApplicationLauncher;

        [Header("Debug")]
        [SerializeField] bool autoFillCollection;
        [SerializeField] bool addRandomStickers;

        /// <summary>
        /// Set on expand and cleared on any collapse event, so it holds the last expanded
        /// collection until some collection collapses.
        /// </summary>
        StickerCollectionView collectionExpanded;

        /// <summary>
        /// Raised once for each view from CreateStickerView, after the view is registered.
        /// </summary>
        public Action<StickerView> Added; 
        public Action<StickerView> Removed;
        /// <summary>
        /// Raised during CollectionCompleteAnimation, only for collections that have rewards, in
        /// the order complete, reward start, explode.
        /// </summary>
        public Action<StickerCollectionView> CollectionComplete;
        public Action<StickerCollectionView> CollectionRewardStart;
        public Action<StickerCollectionView> CollectionRewardExplode;
        /// <summary>
        /// AppLaunch fires before an external launch or scene load; AppLaunchFailed fires when the
        /// external launcher throws.
        /// </summary>
        public Action<StickerAppView> AppLaunch;
        public Action<StickerAppView> AppLaunchFailed;
        
        #region Query properties
        public IEnumerable<StickerView> StickerViews => stickerViews;
        public IEnumerable<StickerCollectionView> StickerCollectionViews => stickerCollectionViews;
        public IEnumerable<StickerBackgroundView> StickerBackgroundViews => stickerBackgroundViews;
        public IEnumerable<StickerAppView> StickerAppViews => stickerAppViews;
        /// <summary>
        /// Comes from StickerInstanceManager, so it can include stickers that have no view here.
        /// </summary>
        public IEnumerable<Sticker> Stickers => StickerInstanceManager.Stickers;
        public Desktop.MultiDesktop MultiDesktop => multiDesktop;
        /// <summary>
        /// Registers the desktop callbacks that save layout changes and close open stickers, then
        /// optionally builds all stored views.
        /// </summary>
        public void Start()
        {
            //register for events
            multiDesktop.onElementMoveBegin += OnElementMoveBegin;
            multiDesktop.onElementMoveEnd += OnElementMoveEnd;
            multiDesktop.onElementAdded += OnElementAdded;
            multiDesktop.onDesktopTap += OnDesktopTap;
            multiDesktop.onSwipeBegin += OnMultiDesktopSwipeBegin;
            multiDesktop.onDesktopChange += OnMultiDesktopChange;

            if (loadStickersAtStart)
            {
                LoadStickerInstanceViews();
            }
        }
        #endregion

        #region Update
        public void Update()
        {
            if (autoFillCollection)
            {
                // The sticker is looked up by the view's object name, which CreateStickerView sets
                // to the sticker name.
                var sc = stickerCollectionViews.Find(scv => scv.Expanded);
                if (sc)
                {
                    var ss = StickerManager.GetSticker(sc.name);
                    var si = ss.GetComponent<StickerCollection>();
                    StickerCollectionAutoFill(si, sc);
                }

                autoFillCollection = false;
            }
        }
        #endregion

        public void OnDestroy()
		{
			// Unless saving is on, the instances behind this manager's views are removed before
			// the registries are emptied.
			if (!saveStickers)
			{
                StickerInstanceManager.RemoveStickerInstances(stickerViewInstances);
			}

            stickerIdMap.Clear();
			stickerViews.Clear();
			stickerAppViews.Clear();
			stickerCollectionViews.Clear();
			stickerBackgroundViews.Clear();
            stickerViewInstances.Clear();

            // Releases the resources CreateStickerView loaded for each sticker.
            foreach (var sticker in StickerManager.Stickers)
			    sticker.UnloadResources();

			// Runs after UnloadResources so assets no longer referenced by any sticker can be
			// freed.
			Resources.UnloadUnusedAssets();
		}

		#region Desktop callbacks
		/// <summary>
		/// Changing page, starting a swipe and tapping empty desktop all pass no requester, so
		/// every open sticker is closed.
		/// </summary>
		void OnMultiDesktopChange(Desktop.Container container)
		{
			UpdateInteractionOut();
		}

		void OnMultiDesktopSwipeBegin(Desktop.Container d)
		{
			UpdateInteractionOut();
		}

		void OnDesktopTap(Desktop.Container d)
		{
			UpdateInteractionOut();
		}

		void OnElementAdded(Desktop.Container d, Desktop.Element e)
		{
            // Both lookups use the map indexer, so an element or collection without a view from
            // this manager throws KeyNotFoundException.
            var stickerInstance = stickerViewInstanceMap[e.transform];
            // The parent is the collection's UniqueId when the container is a collection view,
            // otherwise "default" for a desktop page.
            stickerInstance.ParentId = d.GetComponent<StickerCollectionView>() ? stickerViewInstanceMap[d.transform].UniqueId : "default";
            stickerInstance.SiblingIndex = e.transform.GetSiblingIndex();

            // All views are refreshed, not only e, because an insertion can shift the sibling
            // indices of the others.
            UpdateSpatialInfo();
            SaveStickerInstances();
        }

		void OnElementMoveBegin(Desktop.Container d, Desktop.Element e, Vector3 p)
		{
			// Passing false for collection leaves expanded collections open while a sticker is
			// dragged.
			UpdateInteractionOut(e, true, true, false);
		}

		void OnElementMoveEnd(Desktop.Container d, Desktop.Element e, Vector3 p)
		{
            // The drop is written into the instances and saved before the expanded collection, if
            // any, is moved back to the last sibling position.
            UpdateSpatialInfo();
			SaveStickerInstances();

			var stickerCollectionView = stickerCollectionViews.Find(sc => sc.Expanded);
			if (stickerCollectionView)
			{
				stickerCollectionView.Element.transform.SetAsLastSibling();
			}
		}

		void OnElementTap(Element e)
		{
			UpdateInteractionOut(e);
		}

		/// <summary>
		/// Background and app views are closed unless they are the requester. An expanded
		/// collection collapses unless it is the requester or the requester's parent is that
		/// collection's container; for example, tapping a sticker inside an expanded collection
		/// keeps that collection open. With a null requester, everything open is closed.
		/// </summary>
		void UpdateInteractionOut(Element requester = null, bool background = true, bool app = true, bool collection = true)
		{
			if (preventMultipleStickerOpen)
			{
				if (background)
				{
					foreach (var stickerBackgroundView in stickerBackgroundViews)
					{
						if (stickerBackgroundView.Element != requester)
							if (stickerBackgroundView.GetOpen())
							{
								stickerBackgroundView.SetOpen(false, true);
							}
					}
				}

				if (app)
				{
					foreach (var stickerAppView in stickerAppViews)
					{
						if (stickerAppView.Element != requester)
							if (stickerAppView.GetOpen())
							{
								stickerAppView.SetOpen(false, true);
							}
					}
				}

				if (collection)
				{
					foreach (var stickerCollectionView in stickerCollectionViews)
					{
						if (!stickerCollectionView.Expanded) continue;
						if (stickerCollectionView.Element != requester)
							if (!requester || requester.Parent != stickerCollectionView.Container)
							{
								stickerCollectionView.SetExpanded(false, true);
							}
					}
				}
			}
		}
		#endregion

		#region Analytics
		internal void UpdateSpatialInfo()
		{
            // Copies each view's local position, sibling index and desktop page into its paired
            // instance; DesktopIndex becomes -1 for a view with no parent container. Nothing is
            // saved here.
            for (var i = 0; i < stickerViews.Count; i++)
			{
				var stickerView = stickerViews[i];
                var stickerInstance = stickerViewInstances[i];
				var tr = stickerView.transform;
				
                stickerInstance.Position = tr.localPosition;
				stickerInstance.SiblingIndex = tr.GetSiblingIndex();
                stickerInstance.DesktopIndex = stickerView.Element.Parent ?
                    stickerView.Element.Parent.GetRootContainerIndex() : -1;
            }
		}
        #endregion

        #region Sticker views loading
        /// <summary>
        /// Builds views for all stored instances in three passes, because nested stickers can only
        /// be placed once their collections exist and sibling order can only settle once every view
        /// is in place.
        /// </summary>
        public IEnumerable<StickerView> LoadStickerInstanceViews()
		{
            // First pass creates every view and puts it on its saved desktop page, so every
            // collection is in stickerIdMap before any child looks for its parent.
            foreach (var stickerInstance in StickerInstanceManager.StickerInstances)
			{
				var stickerView = CreateStickerView(stickerInstance);
                multiDesktop.GetDesktop(stickerInstance.DesktopIndex).Add(stickerView.Element, false, false);
				stickerView.transform.localPosition = stickerInstance.Position;
				stickerView.transform.localScale = Vector3.one;
            }

			// Second pass handles non-collection stickers only; collections keep their first-pass
			// placement at scale one.
			for (var i = 0; i < stickerViews.Count; i++)
			{
				var stickerView = stickerViews[i];
                var stickerInstance = stickerViewInstances[i];

                if (stickerInstance.Sticker.Type != StickerType.Collection)
				{
                    // "default" marks a sticker that sits on a desktop rather than inside a
                    // collection. A parent id that is neither "default" nor a loaded sticker
                    // reaches the log below and the sticker falls back to its desktop.
                    var stickerCollectionView = stickerInstance.ParentId == "default" || !stickerIdMap.ContainsKey(stickerInstance.ParentId) ? null : GetStickerView(stickerInstance.ParentId) as StickerCollectionView;
					if (stickerCollectionView)
					{
						stickerCollectionView.Add(stickerView, false, false);
					}
					else
					{
						if (stickerInstance.ParentId != "default")
							Debug.Log("StickerInstance parent id unknown: " + stickerInstance.ParentId);

						multiDesktop.GetDesktop(stickerInstance.DesktopIndex).Add(stickerView.Element, false, false);
					}

					// A background instance lists the desktop pages it decorates, and each of
					// those pages gets its thumbnail. The cast expects such an instance to have a
					// background view.
					var backgroundInstance = stickerInstance.GetComponent<StickerDesktopBackground.Instance>();
					if (backgroundInstance != null)
					{
						foreach (var desktopIndex in backgroundInstance.DesktopIndexes)
						{
							multiDesktop.GetDesktop(desktopIndex).SetBackgroundImage(((StickerBackgroundView)stickerView).GetThumbnail());
						}
					}

					stickerView.transform.localPosition = stickerInstance.Position;

                    // The scale comes from the container just chosen, so a sticker inside a
                    // collection gets that collection's element scale.
                    var scale = stickerView.Element.Parent.GetElementScale();

					stickerView.transform.SetSiblingIndex(stickerInstance.SiblingIndex);
                    stickerView.transform.localScale = new Vector3(scale, scale, scale);
				}
			}

            // Sibling indices set in the second pass can be shifted by later insertions into the
            // same container, so all of them are applied again here, with local z set to 0.
            for (var i = 0; i < stickerViews.Count; i++) //stickers nested lately
			{
				var stickerView = stickerViews[i];
                var stickerInstance = stickerViewInstances[i];

				stickerView.transform.SetSiblingIndex(stickerInstance.SiblingIndex);
				stickerView.transform.SetLocalZ(0f);
			}

			// Returns every view held, including any created before this call.
			return stickerViews;
        }
        /// <summary>
        /// Does nothing unless saveStickers is set. With updateSpatialInfo true, the views'
        /// positions are copied into the instances before all instances are saved under
        /// "Stickers/Instances".
        /// </summary>
        public void SaveStickerInstances(bool updateSpatialInfo = false)
		{
			if (saveStickers)
			{
				if (updateSpatialInfo)
				{
					UpdateSpatialInfo();
				}

                StickerInstanceManager.SaveState("Stickers/Instances");
			}
		}

        /// <summary>
        /// Makes a new instance for the sticker and builds its view; the view is registered but not
        /// placed in any container, so callers add it themselves.
        /// </summary>
        public StickerView CreateStickerInstanceView(Sticker sticker) => 
            CreateStickerView(StickerInstanceManager.CreateStickerInstance(sticker));

        /// <summary>
        /// Throws KeyNotFoundException for a view that CreateStickerView did not build.
        /// </summary>
        StickerInstance GetStickerInstance(StickerView stickerView)
        {
            return stickerViewInstanceMap[stickerView.transform];
        }

        StickerView GetStickerView(string id)
        {
            return stickerIdMap[id];
        }
        #endregion


        #region Collections
        /// <summary>
        /// Creates one new instance and view for each item listed in the collection view. Each one
        /// is placed inside the collection at the item's x and y, keeps the view's z and takes the
        /// collection's element scale. Items whose sticker name is unknown are logged and skipped.
        /// </summary>
        public void StickerCollectionAutoFill(StickerCollection stickerCollection, StickerCollectionView stickerCollectionView)
        {
            foreach(var item in stickerCollectionView.CollectionItems)
            {
                var sticker = StickerManager.GetSticker(item.sticker);
                if (!sticker)
                {
                    Debug.Log("Impossible to find item " + item.sticker);
                    continue;
                }
                    
                var view = CreateStickerInstanceView(sticker);

                stickerCollectionView.Add(view, false, false);

                var scale = view.Element.Parent.GetElementScale();

                view.transform.localPosition = new Vector3(item.position.x, item.position.y, view.transform.localPosition.z);
                view.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        #endregion

        /// <summary>
        /// Creates view for StickerInstance.
        /// </summary>
        StickerView CreateStickerView(StickerInstance stickerInstance)
		{
            // Throws before any resources are loaded when the instance has no usable sticker.
            if (!stickerInstance.Sticker) throw new ArgumentException("The sticker instance does not reference a valid sticker");

            var sticker = stickerInstance.Sticker;
			StickerView stickerView = null;

            sticker.LoadResources();

            // A sticker may supply its own prefab, and the component managers may then replace or
            // fill the view. The switch below uses this manager's prefab for the type only when
            // the view is still null.
            var stickerViewProvider = sticker.GetComponent<IStickerViewProvider>();
            if (stickerViewProvider != null)
                if (stickerViewProvider.StickerViewPrefab)
                    stickerView = Instantiate(stickerViewProvider.StickerViewPrefab);

            foreach (var stickerViewComponentManager in stickerViewComponentManagers)
                stickerViewComponentManager.CreateStickerView(stickerInstance, ref stickerView);

			switch (sticker.Type)
			{
				case StickerType.Collection:
					stickerView = stickerView ?? Instantiate(stickerCollectionViewPrefab);
					// The cast requires any provided view for a collection sticker to be a
					// StickerCollectionView; the other typed cases cast the same way.
					var stickerCollectionView = (StickerCollectionView)stickerView;
					var stickerCollection = sticker.GetComponent<StickerCollection>();

					if (sticker.Sprite)
					{
						stickerCollectionView.SetCloseImage(sticker.Sprite);
					}

					if (stickerCollection.CollectionOpenSprite)
					{
						stickerCollectionView.SetOpenImage(stickerCollection.CollectionOpenSprite);
					}

					if (stickerCollection.CollectionExpandedSprite)
					{
						stickerCollectionView.SetExpandedImage(stickerCollection.CollectionExpandedSprite);
					}

					stickerCollectionViews.Add(stickerCollectionView);

					// Items are passed by sticker name, which StickerCollectionAutoFill later
					// resolves through StickerManager.GetSticker.
					stickerCollectionView.SetItems(stickerCollection.Items.Select(item => new StickerCollectionView.Item
					{
						sticker = item.sticker.name,
						position = item.position
					}));

					// Expansion events keep collectionExpanded current, and completion starts the
					// reward sequence.
					stickerCollectionView.onExpanded += OnCollectionExpand;
					stickerCollectionView.onCollapsed += OnCollectionCollapse;
					stickerCollectionView.onCollectionComplete += OnCollectionComplete;
                    stickerCollectionView.AutoSpanItemOnExpansion = stickerCollection.AutoSpan;
                    stickerView.SetImageScaleFactor(collectionStickerScaleFactor);
					break;

				case StickerType.Background:
					// Background stickers get their thumbnail but no image scale factor.
					stickerView = stickerView ?? Instantiate(stickerBackgroundViewPrefab);
					var stickerBackgroundView = (StickerBackgroundView)stickerView;
					var stickerBackground = sticker.GetComponent<StickerDesktopBackground>();

					stickerBackgroundView.SetThumbnail(stickerBackground.BackgroundThumbnail);
					stickerBackgroundViews.Add(stickerBackgroundView);

					stickerBackgroundView.onApply += OnBackgroundApply;
					break;

				case StickerType.App:
					stickerView = stickerView ?? Instantiate(stickerAppViewPrefab);
					var stickerAppLauncher = sticker.GetComponent<StickerAppLauncher>();
					var stickerAppView = (StickerAppView)stickerView;

					stickerAppView.SetImage(sticker.Sprite);
				    stickerAppView.Launch += OnStickerAppLaunch;
                    stickerView.SetImageScaleFactor(appStickerScaleFactor);
                    stickerAppViews.Add(stickerAppView);
					break;

				case StickerType.Sticker:
				default:
					stickerView = stickerView ?? Instantiate(stickerViewPrefab);

					stickerView.SetImage(sticker.Sprite);
					stickerView.SetImageScaleFactor(normalStickerScaleFactor);

					break;
			}

		    // Any tag shared with stickerFlipExceptionTags forces the stored flip off, so a
		    // previously flipped instance is shown unflipped.
		    if (sticker.Tags.FindAll(t => stickerFlipExceptionTags.Contains(t)).Count > 0)
		    {
		        stickerInstance.Flipped = false;
                stickerView.FlipWhenTap = false;
		    }

		    
            // The GetSticker lookups by view name in Update, the app launch and the completion
            // animation depend on this name.
            stickerView.gameObject.name = sticker.name;
			// Position and scale are applied before the view has a parent; callers then place it
			// in a container.
			stickerView.transform.localPosition = stickerInstance.Position;
			stickerView.transform.localScale = Vector3.one;
			stickerView.SetHorizontalFlip(stickerInstance.Flipped);
            // Appending to both lists together keeps stickerViews and stickerViewInstances aligned
            // by index.
            stickerViews.Add(stickerView);
			stickerViewInstances.Add(stickerInstance);
			stickerViewInstanceMap[stickerView.transform] = stickerInstance;
            stickerIdMap[stickerInstance.UniqueId] = stickerView;
            stickerView.Element.onTap += OnElementTap;
			stickerView.onFlip += OnStickerFlip;

            Added?.Invoke(stickerView);

            return stickerView;
		}

        private void OnStickerFlip(StickerView s)
        {
			// Stores the view's new flip state in its instance and saves it.
			stickerViewInstanceMap[s.transform].Flipped = s.GetHorizontalFlip();
			SaveStickerInstances();
        }

        private void OnStickerAppLaunch(StickerAppView appView)
		{
			StartCoroutine(StickerAppLaunchAnimation(appView));
		}

		/// <summary>
		/// External apps go through the optional launcher; the pro product adds a "Pro" suffix to
		/// the resource, so "Paint" becomes "PaintPro". If Launch throws, AppLaunchFailed fires and
		/// the view shakes for 0.8 s before it closes. Internal apps mark the view as launching,
		/// wait 0.2 s, then replace the current scene with the scene named by AppResource, loaded
		/// as a sibling context.
		/// </summary>
		IEnumerator StickerAppLaunchAnimation(StickerAppView appView)
		{
			// The launcher component is looked up by the view's object name, which is the sticker
			// name.
			var stickerAppLauncher = StickerManager.GetSticker(appView.name).GetComponent<StickerAppLauncher>();

			if (stickerAppLauncher.AppExternal)
			{
				if (externalApplicationLauncher == null)
					yield break;

				// C# does not allow yield inside a try block that has a catch, so the failure
				// shake runs as a separate coroutine.
				try
				{
					var resource = productEnvironmentSettings.isPro ? stickerAppLauncher.AppResource + "Pro" : stickerAppLauncher.AppResource;
					externalApplicationLauncher.Launch(resource);
					AppLaunch?.Invoke(appView);

					appView.SetOpen(false, true);
				}
				catch (Exception)
				{
                    AppLaunchFailed?.Invoke(appView);

					StartCoroutine(AnimationUtils.Shake(appView.transform, 0.8f, .15f, false, true, () =>
					{
						appView.SetOpen(false, true);
					}));
				}
			}
            else
            {
                AppLaunch?.Invoke(appView);

                appView.SetLaunch(true);
                yield return new WaitForSeconds (0.2f);
                sceneManager.LoadSceneAsync(stickerAppLauncher.AppResource, LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
			}
		}

		void OnCollectionCollapse(StickerCollectionView collectionView, bool animate)
		{
			// Any collapse clears the field, even if another collection was the one recorded.
			collectionExpanded = null;
		}

		void OnCollectionExpand(StickerCollectionView collectionView, bool animate)
		{
			if (collectionExpanded != collectionView)
			{
				collectionExpanded = collectionView;
			}
		}

		void OnCollectionComplete(StickerCollectionView collectionView)
		{
			// Completion is handled once for each instance: the Complete flag is set before the
			// animation starts, so repeat events for the same collection do nothing.
			var stickerInstance = GetStickerInstance(collectionView);
			var stickerCollectionInstance = stickerInstance.GetComponent<StickerCollection.Instance>();
            
            if (!stickerCollectionInstance.Complete)
			{
				stickerCollectionInstance.Complete = true;

				StartCoroutine(CollectionCompleteAnimation(collectionView));
			}
		}

		void OnBackgroundApply(StickerBackgroundView applier)
		{
			// Makes the applying background the only one assigned to the desktop page it sits on:
			// that page index is removed from every other background's list and added to the
			// applier's. The desktop image itself is not set in this method.
			var desktopIndex = applier.Element.Parent.GetRootContainerIndex();

			foreach (var stickerBackgroundView in stickerBackgroundViews)
			{
                var backgroundInstance = GetStickerInstance(stickerBackgroundView).GetComponent<StickerDesktopBackground.Instance>();

				if (stickerBackgroundView != applier)
				{
					backgroundInstance.DesktopIndexes.Remove(desktopIndex);
				}
				else
				{
					backgroundInstance.DesktopIndexes.Add(desktopIndex);
				}
			}

			SaveStickerInstances();
		}
        #region Android Video drop

        /// <summary>
        /// Adds the view to the page currently shown, with both Add flags true, and resets its
        /// scale to one.
        /// </summary>
        public void AddToCurrentDesktop(StickerView stickerView)
        {
            multiDesktop.GetCurrentDesktop().Add(stickerView.Element, true, true);
            stickerView.transform.localScale = Vector3.one;
        }

        IEnumerator CollectionCompleteAnimation(StickerCollectionView collectionView)
        {
            // Input is disabled for the whole reward sequence. It is turned back on at the end of
            // the method, whether or not the collection has rewards.
            multiDesktop.SetInteractable(false);
            stickerViews.ForEach(sv => sv.SetInteractable(false));

            // The sticker is looked up by the collection view's object name.
            var sticker = StickerManager.GetSticker(collectionView.name);
            var stickerCollection = sticker.GetComponent<StickerCollection>();
            
            var stickerReward = sticker.GetComponent<StickerReward>();
            var rewardViews = new List<StickerView>();

            var scale = collectionView.Element.Parent.GetElementScale();

            // Without a StickerReward, or with one that lists neither stickers nor tags, no
            // animation runs and CollectionComplete is not raised; only the input lock is turned
            // off and on.
            if (stickerReward)
            {

                if (stickerReward.Stickers.Count > 0 || stickerReward.StickerTags.Count > 0)
                {
                    // Collects every reward chosen so far and passes them as exclusions to each
                    // tag draw.
                    var stickers = new List<Sticker>();
                    foreach (var s in stickerReward.Stickers)
                    {
                        var view = CreateStickerInstanceView(s);
                        rewardViews.Add(view);
                        collectionView.Element.Parent.Add(view.Element,false, true);

                        // Unity's int Random.Range excludes its max, so x is a whole number from
                        // -5 to 4, while y is a float between -4 and 3.5. The scaler is disabled
                        // so the animation controls the scale.
                        view.transform.position = new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(3.5f, -4f));
                        view.transform.localScale = new Vector3(scale, scale, scale);

                        view.GetComponent<MovableScaler>().enabled = false;
                        stickers.Add(s);
                    }

                    foreach (var t in stickerReward.StickerTags)
                    {
                        // A tag that yields no sticker adds no reward.
                        var sticker2 = StickerManager.GetRandomSticker(tag: t, exclusions: stickers);
                        if (sticker2 != null)
                        {
                            var view = CreateStickerInstanceView(sticker2);
                            rewardViews.Add(view);
                            collectionView.Element.Parent.Add(view.Element,false, true);

                            view.transform.position = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(-2, 3));
                            view.transform.localScale = new Vector3(scale, scale, scale);

                            view.GetComponent<MovableScaler>().enabled = false;
                            stickers.Add(sticker2);
                        }
                    }

                    // Rewards are saved before they are shown, then hidden until the explosion.
                    SaveStickerInstances();

                    rewardViews.ForEach(r => r.gameObject.SetActive(false));

                    // The rainbow runs alongside the wait: CollectionComplete fires 0.5 s in, then
                    // the sequence waits for the rainbow to end, pauses 0.5 s more and collapses
                    // the collection.
                    var rainbow = StartCoroutine(collectionView.RainbowAnimation(0.8f, 0f, 0.2f));

                    yield return new WaitForSeconds(0.5f);

                    CollectionComplete?.Invoke(collectionView);
                    yield return rainbow;
                    yield return new WaitForSeconds(0.5f);
                        
                    collectionView.SetExpanded(false, true);
                        
                    yield return new WaitWhile(() => collectionView.Collapsing);

                    CollectionRewardStart?.Invoke(collectionView);
                    var rect = collectionView.transform;
                    var origin = rect.localScale.x;
                    // Worked example: with origin 1.0 the collection shrinks to 0.8 over 1 s while
                    // shaking for 1 s, then grows from its current scale by 1.4, to about 1.12,
                    // over 0.3 s. The open image and the explosion come 0.15 s into that growth.
                    var shrunk = origin * 0.8f;
                    collectionView.GetComponent<MovableScaler>().enabled = false;
                    StartCoroutine(AnimationUtils.Scale(rect, origin, shrunk, 1.0f, Ease.CubicInOut, Ease.CubicInOut, Ease.Linear));

                    yield return StartCoroutine(AnimationUtils.Shake(collectionView.transform, 1f, .15f, false, true, null));
                    var from = rect.localScale.x;
                    var to = from * 1.4f;
                    StartCoroutine(AnimationUtils.Scale(rect, from, to, 0.3f, Ease.QuadInOut, Ease.QuadInOut, Ease.Linear));
                    yield return new WaitForSeconds(0.15f);

                    collectionView.SetOpen(true, false);
                    collectionView.Explosion();
                    CollectionRewardExplode?.Invoke(collectionView);

                    // Each reward appears, grows to three times the container scale over 0.8 s and
                    // moves from the collection to a random spot over 1.5 s; rewards start 0.2 s
                    // apart. With scale 0.5 a reward grows to 1.5.
                    Coroutine last = null;
                    foreach (var r in rewardViews)
                    {
                        var tr = r.transform;
                        var f = scale;
                        var t = f * 3;

                        r.gameObject.SetActive(true);
                        last = StartCoroutine(AnimationUtils.Scale(tr, f, t, 0.8f, Ease.QuadInOut, Ease.QuadInOut, Ease.Linear));
                        var from2 = collectionView.transform.position;
                        var to2 = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(-2, 3));
                        StartCoroutine(AnimationUtils.Move(tr, from2, to2, 1.5f, Ease.CubicInOut, Ease.CubicInOut, true));

                        yield return new WaitForSeconds(0.2f);
                    }

                    // Only the last reward's scale coroutine is awaited, because every earlier one
                    // started sooner and takes the same time.
                    yield return last;

                    collectionView.SetOpen(false, false);

                    foreach (var r in rewardViews)
                    {
                        // The scalers are turned back on with the container scale recorded as the
                        // original scale.
                        var ms = r.GetComponent<MovableScaler>();
                        ms.enabled = true;
                        ms.SetOriginalScaleInternal(scale, true);
                    }

                    // Returns the collection from its enlarged scale to origin over 0.5 s before
                    // its scaler is re-enabled.
                    from = rect.localScale.x;
                    to = origin;
                    yield return StartCoroutine(AnimationUtils.Scale(rect, from, to, 0.5f, Ease.QuadInOut, Ease.QuadInOut, Ease.Linear));
                    collectionView.GetComponent<MovableScaler>().enabled = true;
                }
            }

            // Input is turned back on for every view, including the new rewards.
            multiDesktop.SetInteractable(true);
            stickerViews.ForEach(sv => sv.SetInteractable(true));
        }
        #endregion

        /// <summary>
        /// Logs, for each sticker type, how many stickers have at least one view with that
        /// sticker's name, out of how many exist in StickerManager; for example "Normals: 3/10". A
        /// sticker with several views counts once, and stickers of any other type count in the
        /// total but in no group.
        /// </summary>
        public void Dump()
		{
            var backgrounds = StickerManager.Stickers.Count(s => s.Type == StickerType.Background);
            var collections = StickerManager.Stickers.Count(s => s.Type == StickerType.Collection);
            var apps = StickerManager.Stickers.Count(s => s.Type == StickerType.App);
            var normals = StickerManager.Stickers.Count(s => s.Type == StickerType.Sticker);

            int collectedNormals = 0, collectedBackgrounds = 0, collectedApps = 0, collectedCollections = 0;

            foreach (var sticker in StickerManager.Stickers)
            {
                if (sticker.Type == StickerType.Sticker)
                    collectedNormals += stickerViews.Find(s => s.name == sticker.name) != null ? 1 : 0;
                else if (sticker.Type == StickerType.Background)
                    collectedBackgrounds += stickerViews.Find(s => s.name == sticker.name) != null ? 1 : 0;
                else if (sticker.Type == StickerType.Collection)
                    collectedCollections += stickerViews.Find(s => s.name == sticker.name) != null ? 1 : 0;
                else if (sticker.Type == StickerType.App)
                    collectedApps += stickerViews.Find(s => s.name == sticker.name) != null ? 1 : 0;
            }

            var collected = collectedNormals + collectedBackgrounds + collectedApps + collectedCollections;
            var maxStickers = StickerManager.Stickers.Count();

            var report = "Sticker Stats: ";
            report += ("Normals: " + collectedNormals + "/" + normals);
            report += ", Backgrounds: " + collectedBackgrounds + "/" + backgrounds;
            report += ", Apps: " + collectedApps + " / " + apps;
            report += ", Collections: " + collectedCollections + "/" + collections;
            report += ", Total: " + collected + "/" + maxStickers;

            Debug.Log(report);
		}
    }

}
