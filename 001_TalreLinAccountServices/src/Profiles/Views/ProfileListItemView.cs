/*
 * One row of the profile list. It renders a ProfileViewData as an avatar, a name and group badges,
 * exposes its selection toggle and interactivity, and relays clicks from the
 * ProfileListItemActionView children of actionContainer. Assigning Profile pushes the data into
 * the UI and renames the GameObject to the profile id. In Start each action child is hooked to
 * OnAction, which re-raises onProfileAction with this item and the action string. Toggle changes
 * are written back into profile.selected before onProfileSelectionChanged is raised.
 */
using TalreLin.AccountServices.StatusMenu.Views;
using Ralvania.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileListItemView : View, IProfileView, IView
    {
        [UnityEngine.SerializeField]
        [Header("Profile Item")]
        private CanvasGroup canvasGroup;
        [UnityEngine.SerializeField]
        private Image background;
        [UnityEngine.SerializeField]
        private Image profileAvatar;
        [UnityEngine.SerializeField]
        private Text profileName;
        [UnityEngine.SerializeField]
        private RectTransform actionContainer;
        [UnityEngine.SerializeField]
        private RectTransform groupContainer;
        [UnityEngine.SerializeField]
        private Toggle selection;
        [SerializeField]
        private ProfileViewData profile;
        [SerializeField]
        private GroupView groupViewPrefab;

        public delegate void ProfileListItemViewActionEvent(ProfileListItemView item, string action);

        public delegate void ProfileListItemViewSelectionEvent(ProfileListItemView item, bool selected);

        public delegate void ProfileListItemViewEvent(ProfileListItemView item);

        public event ProfileListItemView.ProfileListItemViewActionEvent onProfileAction;

        public event ProfileListItemView.ProfileListItemViewSelectionEvent onProfileSelectionChanged;

        public Color BackgroundColor
        {
            get
            {
                return this.background.color;
            }
            set
            {
                this.background.color = value;
            }
        }

        public ProfileViewData Profile
        {
            get
            {
                return this.profile;
            }
            set
            {
                // Each UI reference is optional and is skipped if unassigned, but the profile
                // itself is dereferenced, so a null value throws. Setting Selected here changes
                // the toggle, which fires OnSelectionChange once Start has hooked it.
                this.profile = value;
                if ((bool)profileAvatar)
                    this.profileAvatar.sprite = this.profile.avatar;
                if ((bool)profileName)
                    this.profileName.text = this.profile.FullName;
                if ((bool)groupContainer)
                    this.RefreshGroups();
                this.name = this.profile.id;
                this.Interactable = this.profile.interactable;
                this.Selected = this.profile.selected;
            }
        }

        /// <summary>
        /// Existing GroupView children are reused by index, and groupViewPrefab is instantiated
        /// only for extra groups. For example, 3 groups over 5 children updates children 0 to 2 and
        /// destroys 3 and 4. Destroy is deferred, so childCount stays fixed while the second loop
        /// runs.
        /// </summary>
        private void RefreshGroups()
        {
            for (int index = 0; index < this.profile.groups.Count; ++index)
            {
                ProfileViewData.Group group = this.profile.groups[index];
                GroupView groupView;
                if (index < this.groupContainer.childCount)
                {
                    groupView = this.groupContainer.GetChild(index).GetComponent<GroupView>();
                }
                else
                {
                    groupView = UnityEngine.Object.Instantiate<GroupView>(this.groupViewPrefab, this.groupContainer);
                }
                groupView.GroupViewData = group;
            }
            for (int index = this.profile.groups.Count; index < this.groupContainer.childCount; ++index)
                Destroy(this.groupContainer.GetChild(index).gameObject);
            LayoutRebuilder.MarkLayoutForRebuild(this.groupContainer);
        }

        public bool Selected
        {
            get
            {
                return this.selection.isOn;
            }
            set
            {
                // With no toggle assigned, the setter does nothing.
                if (!(bool)selection)
                    return;
                this.selection.isOn = value;
            }
        }

        public bool Interactable
        {
            get
            {
                return this.canvasGroup.interactable;
            }
            set
            {
                this.canvasGroup.interactable = value;
            }
        }

        public IEnumerable<ProfileListItemActionView> Actions
        {
            get
            {
                // This is evaluated afresh on each enumeration. A direct child without the
                // component yields null.
                return this.actionContainer.Cast<Transform>().Select<Transform, ProfileListItemActionView>(t => t.GetComponent<ProfileListItemActionView>());
            }
        }

        public override void Start()
        {
            base.Start();
            // These are already children of actionContainer, so AddAction only subscribes OnAction
            // here.
            foreach (ProfileListItemActionView action in this.Actions)
                this.AddAction(action);
            if (!(bool)selection)
                return;
            this.selection.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(this.OnSelectionChange));
        }

        public void AddAction(ProfileListItemActionView action)
        {
            // Calling AddAction twice on the same action subscribes twice, and each click is then
            // relayed twice.
            action.onProfileListItemAction += new ProfileListItemActionView.ProfileListItemActionViewEvent(this.OnAction);
            if (action.transform.parent != actionContainer)
                action.transform.SetParent(actionContainer);
        }

        public ProfileListItemActionView GetAction(string name)
        {
            return this.Actions.FirstOrDefault<ProfileListItemActionView>(a => a.Action == name);
        }

        private void OnSelectionChange(bool value)
        {
            // The data object is updated before listeners run, so they see the new selected value.
            this.profile.selected = value;
            ProfileListItemView.ProfileListItemViewSelectionEvent selectionEvent = this.onProfileSelectionChanged;
            if (selectionEvent == null)
                return;
            selectionEvent(this, value);
        }

        private void OnAction(ProfileListItemActionView action)
        {
            ProfileListItemView.ProfileListItemViewActionEvent actionEvent = this.onProfileAction;
            if (actionEvent == null)
                return;
            actionEvent(this, action.Action);
        }

        /// <summary>
        /// Zenject placeholder factory whose Create takes an IProfile and returns a
        /// ProfileListItemView.
        /// </summary>
        public class Factory : PlaceholderFactory<IProfile, ProfileListItemView>
        {
        }
    }
}
