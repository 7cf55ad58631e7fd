/*
 * Keeps one profile's list item, and any extra profile views handed to it, showing that profile's
 * current data. Initialize draws everything once and subscribes to the profile manager's update
 * event; Dispose unsubscribes, so it pairs with Initialize. Updates for other profiles are
 * ignored.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Controller
{
    /// <summary>
    /// Redraws a profile list item from its profile at start and whenever the profile manager
    /// reports that profile updated.
    /// </summary>
    public class ProfileViewRefresher : IInitializable, IDisposable
    {
        private readonly IProfile profile;
        private readonly IProfileManager profileManager;
        private readonly ProfileListItemView view;
        private readonly ProfileAvatarBundle avatarBundle;
        private readonly List<IProfileView> views = new List<IProfileView>();

        public ProfileViewRefresher(IProfile profile, IProfileManager profileManager, ProfileListItemView view, ProfileAvatarBundle avatarBundle)
        {
            this.profile = profile;
            this.profileManager = profileManager;
            this.view = view;
            this.avatarBundle = avatarBundle;
        }

        public void Initialize()
        {
            Refresh();
            profileManager.onUpdated += OnUpdated;
        }

        private void OnUpdated(IProfile updated)
        {
            // Matches by reference or by Id, so a different object carrying the same Id still
            // triggers a refresh.
            if (updated == profile || updated.Id == profile.Id)
                Refresh();
        }

        private void Refresh()
        {
            // The list item's data keeps the item's current Interactable setting; added views get
            // data built without that argument.
            view.Profile = profile.ToViewData(avatarBundle, view.Interactable);
            foreach (var added in views)
                added.Profile = profile.ToViewData(avatarBundle);
        }

        /// <summary>Shows the profile on one more view, and on each refresh until it is removed.</summary>
        public void Add(IProfileView added)
        {
            // Draws at once rather than waiting for the next update.
            views.Add(added);
            added.Profile = profile.ToViewData(avatarBundle);
        }

        /// <summary>
        /// Removing a view that was never added does nothing.
        /// </summary>
        public void Remove(IProfileView removed) => views.Remove(removed);

        public void Dispose()
        {
            profileManager.onUpdated -= OnUpdated;
        }
    }
}
