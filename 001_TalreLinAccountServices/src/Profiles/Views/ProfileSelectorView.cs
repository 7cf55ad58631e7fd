using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Profile selector is responsible for selecting a profile from a list of profiles.
    /// A name is displayed in the middle, allowing the user to switch by clicking around
    /// until reaching the desired profile, similar to an index-card system.
    /// </summary>
    public class ProfileSelectorView : View
    {
        public delegate void ProfileSelectorEvent(string profileId);

        [Header("Dependencies")]
        [SerializeField] private Button launch;
        [SerializeField] private Button previous;
        [SerializeField] private Button next;
        
        [SerializeField] private ProfileAvatarView avatar;
        [SerializeField] private ProfileNameView name;

        [SerializeField, Header("Parameters")] private List<ProfileViewData> profiles;
        [SerializeField] private AudioClip profileSwitchAudio;
        [SerializeField] private int profileIndex = -1;

        private Vector3 cameraPosition;

        public event ProfileSelectorEvent onProfileSelected;
        public event ProfileSelectorEvent onProfileLaunched;
        public string ProfileId => profiles[profileIndex].id;
        public IEnumerable<ProfileViewData> Profiles => profiles;

        public override void Start()
        {
            // The camera position is taken once here; switch sounds play at this point even if the
            // camera moves later.
            cameraPosition = Camera.main.transform.position;
            base.Start();
            InitializeButtons();
            Refresh();
        }

        private void InitializeButtons()
        {
            // AddTo ties each subscription to this object's lifetime, so they end when it is
            // destroyed.
            previous.OnClickAsObservable().Subscribe(_ => OnPrevious()).AddTo(this);
            next.OnClickAsObservable().Subscribe(_ => OnNext()).AddTo(this);
            launch.OnClickAsObservable().Subscribe(_ => OnLaunch()).AddTo(this);
        }

        /// <summary>
        /// True if a profile view exists the given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ContainsProfile(string id)
        {
            return GetProfileIndex(id) >= 0;
        }

        public void Populate(IEnumerable<ProfileViewData> profiles)
        {
            foreach (var p in profiles)
            {
                if (ContainsProfile(p.id))
                {
                    // A profile with a known id replaces the stored one in place, keeping its
                    // position and the current index.
                    this.profiles[GetProfileIndex(p.id)] = p;
                }
                else
                {
                    this.profiles.Add(p);
                }
            }

            Refresh();
        }

        public void RemoveProfile(string id)
        {
            // Compared before removal, since the index of the id is lost afterwards; an unknown id
            // gives -1 and matches only when nothing is selected.
            var removedIndex = GetProfileIndex(id);
            var removingSelected = this.profileIndex == removedIndex;
            profiles.RemoveAll(p => p.id == id);
            if (removedIndex >= 0 && removedIndex < profileIndex) profileIndex--;

            // select the first profile in case it would be out of bounds, if possible
            if (removingSelected && profiles.Count > 0)
            {
                SelectProfile(0);
            }

            Refresh();
        }

        /// <summary>
        /// Remove all profiles
        /// </summary>
        public void RemoveAllProfiles()
        {
            this.profiles.Clear();
            Refresh();
        }

        /// <summary>
        /// Select a profile with a given index. Throw exception if the indexer goes out of bounds.
        /// </summary>
        /// <param name="index"></param>
        public void SelectProfile(int index)
        {
            // Only the upper bound is checked; a negative index is not rejected here.
            if (index > profiles.Count - 1)
            {
                throw new ArgumentException($"Invalid profile index {index}");
            }

            // No event on the first selection (index still -1) or when reselecting the same index,
            // so a listener that selects again does not loop.
            var stateChange = profileIndex >= 0 && profileIndex != index;

            profileIndex = index;

            // avoid loops for selecting the same profile
            if (stateChange)
            {
                onProfileSelected?.Invoke(profiles[index].id);
            }

            Refresh();
        }

        /// <summary>
        /// Select the profile with the given id. Fail with exception if the id
        /// is not found.
        /// </summary>
        /// <param name="id"></param>
        public void SelectProfile(string id)
        {
            var index = GetProfileIndex(id);

            if (index == -1)
            {
                throw new ArgumentException("Invalid profile identifier " + id);
            }

            SelectProfile(index);
        }

        private int GetProfileIndex(string id)
        {
            int index = -1;
            int count = 0;
            foreach (var p in profiles)
            {
                if (p.id == id)
                {
                    index = count;
                    break;
                }

                count++;
            }

            return index;
        }

        public void Refresh()
        {
            var hasAtLeastOneProfile = profiles.Count > 0;
            var hasMoreThanOneProfile = profiles.Count > 1;

            // show the arrows only if there are more than one profile
            next.gameObject.SetActive(hasMoreThanOneProfile);
            previous.gameObject.SetActive(hasMoreThanOneProfile);

            // hide other component if no profile
            avatar.gameObject.SetActive(hasAtLeastOneProfile);
            launch.gameObject.SetActive(hasAtLeastOneProfile);
            name.gameObject.SetActive(hasAtLeastOneProfile);

            if (hasAtLeastOneProfile)
            {
                // clamp the profile index if they're out of bounds after a remove
                profileIndex = Mathf.Clamp(profileIndex, 0, profiles.Count - 1);
                avatar.Profile = profiles[profileIndex];
                name.Profile = profiles[profileIndex];
            }
            else
            {
                profileIndex = -1;
            }
        }

        private void OnNext()
        {
            int index = profileIndex + 1;
            // Wraps from the last profile to the first; with three profiles, index 2 goes to 0.
            index = index >= profiles.Count ? 0 : index;
            SelectProfile(index);

            AudioSource.PlayClipAtPoint(profileSwitchAudio, cameraPosition);
        }

        private void OnPrevious()
        {
            int index = profileIndex - 1;
            // Wraps from the first profile to the last; with three profiles, index 0 goes to 2.
            index = index < 0 ? profiles.Count - 1 : index;
            SelectProfile(index);

            AudioSource.PlayClipAtPoint(profileSwitchAudio, cameraPosition);
        }

        private void OnLaunch()
        {
            // Does nothing when no profile is selected or nobody listens.
            if (profileIndex == -1 || onProfileLaunched == null)
            {
                return;
            }

            onProfileLaunched(ProfileId);
        }
    }
}
