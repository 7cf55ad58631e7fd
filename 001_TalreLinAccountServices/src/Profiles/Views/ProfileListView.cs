/*
 * A scrollable list of ProfileListItemView rows, kept as children of scrollRect.content, which
 * serves as the only store: lookups, removal and ordering all rescan those children by profile id.
 * Items are created through the injected DiContainer from settings.profileListItemPrefab, or are
 * added ready-made. In both cases their action and selection events are forwarded through this
 * view's own events. Each frame, Update sizes the content as a single-column grid, and LateUpdate
 * cross-fades an empty message against the content when the child count changes. Debug flags can
 * clear the container on Awake and fill it from profilesOnStart in Start.
 */
using DG.Tweening;
using Ralvania.Profiles;
using ModestTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileListView : View
    {
        /// <summary>
        /// Child count of the last fade. Starting at -1 forces a fade on the first checked frame,
        /// because no real count is negative.
        /// </summary>
        private int childCountCache = -1;
        [Inject]
        private DiContainer injector;
        [SerializeField]
        [Header("ProfileList")]
        [InjectOptional]
        private ProfileListView.Settings settings;
        [UnityEngine.SerializeField]
        private ScrollRect scrollRect;
        [UnityEngine.SerializeField]
        private CanvasGroup fadeEmptyMessage;
        [UnityEngine.SerializeField]
        private CanvasGroup fadeContent;
        [SerializeField]
        [Header("Debug")]
        private bool cleanOnAwake;
        [SerializeField]
        private bool populateOnStart;
        [SerializeField]
        private List<ProfileViewData> profilesOnStart;

        public delegate void ProfileListItemActionEvent(ProfileListItemView profile, string action);

        public delegate void ProfileListItemEvent(ProfileListItemView profile);

        public event ProfileListView.ProfileListItemActionEvent onProfileAction;

        public event ProfileListView.ProfileListItemEvent onProfileSelectionChanged;

        private RectTransform ItemContainer
        {
            get
            {
                return this.scrollRect.content;
            }
        }

        private void Awake()
        {
            if (!this.cleanOnAwake)
                return;
            // Destroy is deferred, so destroying children while iterating the container skips
            // none.
            foreach (UnityEngine.Object child in this.ItemContainer)
                Destroy(((Transform)child).gameObject);
        }

        public IEnumerable<ProfileListItemView> ProfileItems
        {
            get
            {
                foreach (Component child in this.ItemContainer)
                {
                    ProfileListItemView item = child.GetComponent<ProfileListItemView>();
                    if ((bool)item)
                        yield return item;
                }
            }
        }

        public ProfileListView.Settings Setting
        {
            get
            {
                return this.settings;
            }
        }

        public bool EmptyMessageEnabled
        {
            get
            {
                return this.settings.emptyMessageEnabled;
            }
            set
            {
                this.settings.emptyMessageEnabled = value;
            }
        }

        public override void Start()
        {
            base.Start();
            if (!this.populateOnStart)
                return;
            foreach (ProfileViewData profile in this.profilesOnStart)
                this.CreateProfileItem(profile);
        }

        private void Update()
        {
            // The content must carry a GridLayoutGroup; otherwise reading cellSize throws every
            // frame.
            GridLayoutGroup grid = this.ItemContainer.GetComponent<GridLayoutGroup>();
            int childCount = ItemContainer.childCount;
            Vector2 cellSize = grid.cellSize;
            RectOffset padding = grid.padding;
            Vector2 spacing = grid.spacing;
            // Height is top + count·cellHeight + (count−1)·spacing + bottom. For example, 3 cells
            // of 100 with spacing 10 and padding 5/5 gives 5+300+20+5 = 330. With no children the
            // spacing term becomes −spacing.
            this.ItemContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (float)padding.top + cellSize.y * (float)childCount + spacing.y * (float)(childCount - 1) + (float)padding.bottom);
            // The cell width is stretched to the content width minus horizontal padding, which
            // makes the grid a single column.
            cellSize.x = this.ItemContainer.rect.width - (float)padding.left - (float)padding.right;
            grid.cellSize = cellSize;
        }

        private void LateUpdate()
        {
            // This runs only when the feature is on and the count has changed. It counts every
            // child, not only profile items.
            if (!this.settings.emptyMessageEnabled || ItemContainer.transform.childCount == this.childCountCache)
                return;
            this.childCountCache = ItemContainer.transform.childCount;
            // Running fades are killed without completing, so the new fade starts from the current
            // alpha.
            DOTween.Kill(this.fadeEmptyMessage, false);
            DOTween.Kill(this.fadeContent, false);
            // SetLink ties the tweens to this GameObject, so they are killed when it is destroyed.
            this.fadeEmptyMessage.DOFade(this.childCountCache == 0 ? 1f : 0.0f, 0.25f).SetLink(this.gameObject);
            this.fadeContent.DOFade(this.childCountCache == 0 ? 0.0f : 1f, 0.25f).SetLink(this.gameObject);
        }

        public ProfileListItemView CreateProfileItem(ProfileViewData profile)
        {
            // Instantiating through the DiContainer fills the item's injected members. Parenting
            // under ItemContainer lets AddProfileItem skip re-parenting.
            ProfileListItemView profileListItemView = this.injector.InstantiatePrefabForComponent<ProfileListItemView>(settings.profileListItemPrefab, ItemContainer);
            this.AddProfileItem(profile, profileListItemView);
            return profileListItemView;
        }

        public void AddProfileItem(ProfileViewData profile, ProfileListItemView item)
        {
            // Ids must be unique. A duplicate throws before the item is configured, and an item
            // just made by CreateProfileItem then stays in the container unconfigured.
            if (this.ContainsProfileItem(profile.id))
                throw new ArgumentException("Profile item with id " + profile.id + " already exists");
            // Profile is assigned before the list subscribes, so the selection set here is not
            // forwarded.
            item.Profile = profile;
            item.onProfileAction += new ProfileListItemView.ProfileListItemViewActionEvent(this.OnProfileActionClicked);
            item.onProfileSelectionChanged += new ProfileListItemView.ProfileListItemViewSelectionEvent(this.OnProfileSelectionChanged);
            if (item.transform.parent == ItemContainer)
                return;
            item.transform.SetParent(ItemContainer);
        }

        private void OnProfileSelectionChanged(ProfileListItemView item, bool selected)
        {
            ProfileListView.ProfileListItemEvent listItemEvent = this.onProfileSelectionChanged;
            if (listItemEvent == null)
                return;
            listItemEvent(item);
        }

        private void OnProfileActionClicked(ProfileListItemView item, string action)
        {
            ProfileListView.ProfileListItemActionEvent actionEvent = this.onProfileAction;
            if (actionEvent == null)
                return;
            actionEvent(item, action);
        }

        public void RemoveProfileItem(ProfileViewData profile)
        {
            this.RemoveProfileItem(profile.id);
        }

        public void RemoveProfileItem(string id)
        {
            if (!this.ContainsProfileItem(id))
                throw new ArgumentException("Profile item with id " + id + " does not exist");
            ProfileListItemView profileItem = this.GetProfileItem(id);
            profileItem.onProfileAction -= new ProfileListItemView.ProfileListItemViewActionEvent(this.OnProfileActionClicked);
            profileItem.onProfileSelectionChanged -= new ProfileListItemView.ProfileListItemViewSelectionEvent(this.OnProfileSelectionChanged);
            // Until the frame ends, the destroyed item is still a child, so ContainsProfileItem
            // still finds it.
            Destroy(profileItem.gameObject);
        }

        public bool ContainsProfileItem(string id)
        {
            // Stops at the first match; ProfileItems has already skipped children without the
            // component.
            using (IEnumerator<ProfileListItemView> matchingItems = this.ProfileItems.Where<ProfileListItemView>(item => item.Profile.id == id).GetEnumerator())
                return matchingItems.MoveNext();
        }

        public ProfileListItemView GetProfileItem(string id)
        {
            if (!this.ContainsProfileItem(id))
                throw new ArgumentException("Profile item with id " + id + " does not exist");
            return this.ProfileItems.Where<ProfileListItemView>(item => item.Profile.id == id).First<ProfileListItemView>();
        }

        public void OrderBy(Func<ProfileViewData, string> keySelector)
        {
            // Profile data is sorted by the caller's key, and only the ids are kept. For example,
            // keys C, A, B on items x, y, z give [y, z, x]; equal keys keep their current order.
            string[] orderedIds = this.ProfileItems.Select<ProfileListItemView, ProfileViewData>(i => i.Profile).OrderBy<ProfileViewData, string>(keySelector).Select<ProfileViewData, string>(i => i.id).ToArray<string>();
            // ToList snapshots the order before siblings move. Items are visited in target order
            // and each is moved to its target index, so later moves leave earlier placements
            // intact. Indices count all children, so non-item children shift the result.
            foreach (ProfileListItemView profileItem in this.ProfileItems.OrderBy<ProfileListItemView, int>(i => orderedIds.IndexOf<string>(i.Profile.id)).ToList<ProfileListItemView>())
            {
                int index = orderedIds.IndexOf<string>(profileItem.Profile.id);
                if (index >= 0)
                    profileItem.transform.SetSiblingIndex(index);
            }
        }

        public void Clear()
        {
            // Destroy is deferred, so the lazy enumeration of the children runs undisturbed.
            foreach (UnityEngine.Object profileItem in this.ProfileItems)
                Destroy(((Component)profileItem).gameObject);
        }

        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Prefab that CreateProfileItem instantiates for each row.
            /// </summary>
            public ProfileListItemView profileListItemPrefab;
            /// <summary>
            /// Gates the fade in LateUpdate; EmptyMessageEnabled reads and writes this value.
            /// </summary>
            public bool emptyMessageEnabled;
        }
    }
}
