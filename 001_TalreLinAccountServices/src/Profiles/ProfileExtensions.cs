/*
 * Extension methods give profiles typed access to their settings and group metadata, and build
 * view data for the interface. Culture, avatar and version go through the profile's
 * ProfileSettings, and group calls go through its ProfileGroupMetadata, both fetched with
 * GetOrCreate on each call. A group with Id "local" marks a profile as offline. ToViewData
 * combines the nickname, an avatar resolved from a bundle, and the groups mapped to view entries.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvania.Profiles;
using VALROVIA.Backend.UserBackend;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;

namespace TalreLin.AccountServices.Profiles
{
    public static class ProfileExtensions
    {
        /// <summary>
        /// A profile exists when the manager's Get returns non-null for the id.
        /// </summary>
        public static bool ContainsProfile(this IProfileManager self, string id) => self.Get(id) != null;

        public static string GetCultureName(this IProfile profile) => profile.GetOrCreate<ProfileSettings>().CultureName;
        public static void SetCultureName(this IProfile profile, string cultureName) => profile.GetOrCreate<ProfileSettings>().CultureName = cultureName;
        
        public static CultureInfo GetCulture(this IProfile profile) => profile.GetOrCreate<ProfileSettings>().Culture;
        public static void SetCulture(this IProfile profile, CultureInfo cultureInfo) => profile.GetOrCreate<ProfileSettings>().Culture = cultureInfo;

        public static string GetAvatar(this IProfile profile) => profile.GetOrCreate<ProfileSettings>().Avatar;
        public static void SetAvatar(this IProfile profile, string avatar) => profile.GetOrCreate<ProfileSettings>().Avatar = avatar;

        public static IEnumerable<GroupInfo> GetGroups(this IProfile profile) => profile.GetOrCreate<ProfileGroupMetadata>().Groups;
        public static void SetGroups(this IProfile profile, IEnumerable<GroupInfo> groups) => profile.GetOrCreate<ProfileGroupMetadata>().Groups = groups;
        
        public static void AddGroup(this IProfile profile, GroupInfo groupInfo) => profile.GetOrCreate<ProfileGroupMetadata>().AddGroup(groupInfo);
        /// <summary>
        /// Adds the entry that IsOnline looks for, so after this call IsOnline returns false. The
        /// name is looked up in the legacy localization table when the group is created, not when
        /// it is shown.
        /// </summary>
        public static void AddLocalGroup(this IProfile profile) => profile.AddGroup(new GroupInfo { Id = "local", Name = LegacyLocalizationManager.Get("TalreLin.Profiles.LocalClassLabel"), Code = string.Empty });

        public static IEnumerable<ProfileViewData.Group> GetGroupViewDatas(this IProfile profile) => profile.GetGroups().Select(g => new ProfileViewData.Group { id = g.Id, name = g.Name, code = g.Code });
        
        public static string GetVersion(this IProfile profile) => profile.GetOrCreate<ProfileSettings>().Version;

        /// <summary>
        /// A profile is online only if none of its groups has Id "local". An empty group list
        /// counts as online, because All is true on an empty sequence.
        /// </summary>
        public static bool IsOnline(this IProfile profile) => profile.GetOrCreate<ProfileGroupMetadata>().Groups.All(g => g.Id != "local");

        /// <summary>
        /// The stored avatar value is a key that the bundle turns into the displayed avatar. The
        /// groups are copied with ToList, so later changes to the profile do not change this view
        /// data.
        /// </summary>
        public static ProfileViewData ToViewData(this IProfile profile, ProfileAvatarBundle avatarBundle, bool interactable = false)
        {
            return new ProfileViewData
            {
                id = profile.Id,
                name = profile.Nickname,
                avatar = avatarBundle.GetAvatar(profile.GetAvatar()),
                groups = profile.GetGroupViewDatas().ToList(),
                interactable = interactable
            };
        }
    }
}
