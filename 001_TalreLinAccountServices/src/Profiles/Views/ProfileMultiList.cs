using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Multi-profile view containing a tab view for multi-tab and multi-group profile selection.
    /// The number of profiles is infinite
    /// </summary>
    public class ProfileMultiList : valrovia.ViewSystem.View
    {
        [Header("Profile Multi List")]
        [SerializeField] private Settings settings;
        [SerializeField] private ProfileListView profileList;
        [SerializeField] private ToggleGroup toggleGroup;
        [SerializeField] private List<ProfileViewData> profiles;

        public event ProfileListView.ProfileListItemActionEvent onProfileAction;
        public event ProfileListView.ProfileListItemEvent onProfileSelectionChanged;

        public IEnumerable<ProfileListItemView> ProfileItems => this.profileList.ProfileItems;
        public IEnumerable<ProfileViewData> Profiles => profiles;
        /// <summary>
        /// Name of the first toggle that is on; with no toggle on, First throws, so tabs must exist
        /// and one be active before this is read.
        /// </summary>
        private string CurrentTab => this.toggleGroup.GetComponentsInChildren<Toggle>().First(t => t.isOn).name;

        public Settings Setting
        {
            get => settings;
            set
            {
                settings = value;
                this.PropagateSettingsToListSubComponent();
            }
        }

        /// <summary>
        /// Copies only the prefab and the empty-message flag into the list's own settings; other
        /// list settings stay as the list has them.
        /// </summary>
        private void PropagateSettingsToListSubComponent()
        {
            profileList.Setting.profileListItemPrefab = settings.listSettings.profileListItemPrefab;
            profileList.Setting.emptyMessageEnabled = settings.listSettings.emptyMessageEnabled;
        }

        void Awake()
        {
            ClearTabs();
        }

        public override void Start()
        {
            base.Start();
            // Runs again in Start because the serialized settings may have been set in the
            // inspector without going through the setter.
            PropagateSettingsToListSubComponent();
            this.profileList.onProfileAction += this.OnProfileAction;
            this.profileList.onProfileSelectionChanged += this.OnProfileSelectionChanged;
        }

        private void OnProfileAction(ProfileListItemView profile, string action)
        {
            this.onProfileAction?.Invoke(profile, action);
        }

        /// <summary>
        /// Stores the item's profile back into the list by matching id, so later refreshes see the
        /// changed selection state; an id not in the list is only forwarded.
        /// </summary>
        private void OnProfileSelectionChanged(ProfileListItemView profile)
        {
            var index = -1;
            int count = 0;
            foreach (var p in profiles)
            {
                if(p.id == profile.Profile.id)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if(index >= 0)
            {
                // ProfileViewData is a struct, so the list slot must be overwritten; changing a
                // copy would not reach the list.
                profiles[index] = profile.Profile;
            }

            this.onProfileSelectionChanged?.Invoke(profile);
        }

        void OnDestroy()
        {
            this.profileList.onProfileAction -= this.onProfileAction;
            this.profileList.onProfileSelectionChanged -= this.OnProfileSelectionChanged;
            this.profileList.onProfileSelectionChanged -= this.onProfileSelectionChanged;
        }

        /// <summary>
        /// Populate the list with new profiles and refresh the tab and the profiles list
        /// </summary>
        /// <param name="profiles"></param>
        public void Populate(IEnumerable<ProfileViewData> profiles)
        {
            // Takes a copy of the sequence, so later changes by the caller do not affect this
            // view.
            this.profiles = profiles.ToList();
            RefreshTabs();
            RefreshProfiles();
        }

        /// <summary>
        /// Refresh the tabs based on the list of profiles
        /// </summary>
        private void RefreshTabs()
        {
            // get all tabs individually, merging same tabs
            var tabs = this.profiles.SelectMany(p => p.groups).Select(g => g.name).Distinct();

            // instanciate tabs prefab
            foreach(var tab in tabs)
            {
                // create the tab if it doesn't exist yet
                if(!toggleGroup.transform.Find(tab))
                {
                    var toggle = Instantiate(this.settings.tabPrefab, this.toggleGroup.transform);
                    toggle.name = tab;
                    toggle.GetComponentInChildren<Text>().text = tab;
                    // set the toggle group
                    toggle.group = toggleGroup;
                    toggleGroup.RegisterToggle(toggle);
                }
            }


            // when listing, destroying items in a loop is not safe. Therefor we list everything and then destroy it
            // destroy unused tabs
            foreach(var tab in this.toggleGroup.GetComponentsInChildren<Toggle>())
            {
                // Tabs whose name no profile group carries are removed.
                if(!tabs.Contains(tab.name))
                {
                    // unassign group bindings first
                    tab.group = null;
                    toggleGroup.UnregisterToggle(tab);
                    Destroy(tab.gameObject);
                }
            }

            // snapshot of toggle instances for the toggle binding, works at boot
            var toggles = this.toggleGroup.GetComponentsInChildren<Toggle>();
            // Only when no tab is on is the first bound tab switched on, so an existing user
            // choice survives a repopulate.
            var activate = !this.toggleGroup.ActiveToggles().Any();
            foreach(var toggle in toggles)
            {
                // Skips tabs that were just unregistered but still exist until Destroy takes
                // effect at the end of the frame.
                if(toggle.group != toggleGroup) continue;

                // Adds a listener on each refresh, including to tabs that already had one, so a
                // tab can call OnTabChanged more than once.
                toggle.onValueChanged.AddListener(this.OnTabChanged);

                if(activate)
                {
                    activate = false;
                    toggle.isOn = true;
                    this.toggleGroup.NotifyToggleOn(toggle);
                }
            }
        }

        /// <summary>
        /// Refresh the profile items based on the list of profiles and the current selected tab.
        /// Take into account existing items (to not misplace them) and new/removed items
        /// </summary>
        private void RefreshProfiles()
        {
            // create items for new profiles, give existing items their profile's new data
            foreach(var p in profiles)
            {
                // create item if it's needed
                if (!profileList.ContainsProfileItem(p.id))
                {
                    profileList.CreateProfileItem(p);
                }
                else
                {
                    profileList.GetProfileItem(p.id).Profile = p;
                }
            }

            // remove items that do not exist or are from other tabs
            foreach (var item in profileList.ProfileItems)
            {
                // Reads CurrentTab, so at least one tab must be on when this runs.
                if (!ContainsProfileItem(item.Profile.id) || !IsProfileInCurrentTab(item.Profile))
                {
                    // Destroy is deferred to the end of the frame, so the list can still be walked
                    // while items are removed.
                    Destroy(item.gameObject);
                }
            }

            // sort the profiles
            this.profileList.OrderBy(profile => profile.FullName);
        }

        /// <summary>
        /// Remove all profiles
        /// </summary>
        public void Clear()
        {
            this.profiles.Clear();
            this.profileList.Clear();
        }

        /// <summary>
        /// Remove all tabs
        /// </summary>
        private void ClearTabs()
        {
            foreach (var toggle in this.toggleGroup.GetComponentsInChildren<Toggle>())
            {
                UnityEngine.Object.Destroy(toggle.gameObject);
            }
        }

        /// <summary>
        /// Refresh the items on toggle change
        /// </summary>
        /// <param name="value"></param>
        private void OnTabChanged(bool value)
        {
            // Switching tabs fires for both the old tab (off) and the new one (on); only the new
            // one refreshes.
            if(!value)
            {
                return;
            }

            RefreshProfiles();
        }

        private bool IsProfileInCurrentTab(ProfileViewData profile)
        {
            return profile.groups.Select(g => g.name).Contains(CurrentTab);
        }

        #region Public Profile Methods

        /// <summary>
        /// True if a profile view exists the given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ContainsProfileItem(string id)
        {
            foreach(var p in profiles)
            {
                if (p.id == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a profile item and adds it to the list
        /// </summary>
        /// <param name="profile"></param>
        public void CreateProfileItem(ProfileViewData profile)
        {
            if(ContainsProfileItem(profile.id))
            {
                // Profile ids must be unique; a second add with the same id throws instead of
                // replacing.
                throw new ArgumentException($"The profile {profile.id} is already contained");
            }

            profiles.Add(profile);

            // The profile is always kept in the data list, but an item is only built when it
            // belongs to the visible tab.
            if(IsProfileInCurrentTab(profile) && !profileList.ContainsProfileItem(profile.id))
            {
                profileList.CreateProfileItem(profile);
            }
        }

        /// <summary>
        /// Remove a profile item
        /// </summary>
        /// <param name="id"></param>
        public void RemoveProfileItem(string id)
        {
            if (!ContainsProfileItem(id))
            {
                // Removing an unknown id throws instead of being ignored.
                throw new ArgumentException($"The profile {id} is not contained");
            }

            var profile = profiles.Find(p => p.id == id);
            profiles.RemoveAll(p => p.id == id);
            
            if (profileList.ContainsProfileItem(id))
            {
                profileList.RemoveProfileItem(profile);
            }
        }

        /// <summary>
        /// Get the profile item with the given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ProfileListItemView GetProfileItem(string id)
        {
            return this.profileList.GetProfileItem(id);
        }
        #endregion // Public Profile Methods

        [System.Serializable]
        public class Settings
        {
            [SerializeField] public Toggle tabPrefab;
            [SerializeField] public ProfileListView.Settings listSettings;
        }
    }
}
