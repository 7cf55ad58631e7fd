using TalreLin.School.Core.Achievements.Adapter;
using TalreLin.School.Hub.SessionGuidelines.BananaCode.Scripts;
using TalreLin.School.Reports;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Profiles
{
    /// <summary>
    /// The profile scene's settings, given to its context by the account services' scene installers: those of the
    /// managers that ProfileContextInstaller installs, and those that the hub and activity scenes, loaded as children
    /// of the profile context, inject.
    /// </summary>
    [CreateAssetMenu(fileName = "ProfileContextSettingsInstaller", menuName = "TalreLin/School/ProfileContextSettingsInstaller")]
    public class ProfileContextSettingsInstaller : ScriptableObjectInstaller
    {
        public StickerManager.Settings stickerManagerSettings;
        public StickerPackManager.Settings stickerPackManagerSettings;
        public ActivityReportManager.Settings activityReportManagerSettings;
        public BananaCodeSettings bananaCodeSettings;
        public AchievementAdapterSettings achievementAdapterSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(stickerManagerSettings);
            Container.BindInstance(stickerPackManagerSettings);
            Container.BindInstance(activityReportManagerSettings);
            Container.BindInstance(bananaCodeSettings);
            Container.BindInstance(achievementAdapterSettings);
        }
    }
}
