using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.AppVersion.Releases;
using UniRx;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.AppVersion
{
    /// <summary>
    /// The running version and the minimal version the latest release asks for; the minimal
    /// version is kept in app storage so an offline start still knows it.
    /// </summary>
    public class AppVersionManager
    {
        [Serializable]
        public class State
        {
            public string minimalVersion;
        }

        private const string storageKey = "AppVersion";

        private readonly IFullDataStorage storage;
        private readonly IAppReleaseService releaseService;
        private readonly ReactiveProperty<Version> currentVersion;
        private readonly ReactiveProperty<Version> minimalVersion;

        public AppVersionManager(IFullDataStorage storage, IAppReleaseService releaseService)
        {
            this.storage = storage;
            this.releaseService = releaseService;
            currentVersion = new ReactiveProperty<Version>(Parse(Application.version));
            minimalVersion = new ReactiveProperty<Version>(Parse(storage.HasKey(storageKey) ? storage.Get<State>(storageKey)?.minimalVersion : null) ?? currentVersion.Value);
        }

        public IReadOnlyReactiveProperty<Version> CurrentVersion => currentVersion;
        public IReadOnlyReactiveProperty<Version> MinimalVersion => minimalVersion;

        public bool IsOutdated => CurrentVersion.Value < MinimalVersion.Value;

        /// <summary>
        /// Asks the release service for this platform's releases; the newest one gives the minimal
        /// version. A failed request keeps the known one.
        /// </summary>
        public async UniTask RefreshMinimalVersionAsync()
        {
            try
            {
                var releases = await releaseService.GetReleases(Application.identifier, Application.platform.ToString());
                var latest = releases.Where(r => Parse(r.version) != null).OrderByDescending(r => Parse(r.version)).FirstOrDefault();
                var minimal = Parse(latest?.minimalVersion);
                if (minimal == null)
                    return;
                minimalVersion.Value = minimal;
                storage.Set(storageKey, new State { minimalVersion = minimal.ToString() });
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Minimal app version not refreshed: {e.Message}");
            }
        }

        private static Version Parse(string version)
        {
            return Version.TryParse(version, out var parsed) ? parsed : null;
        }
    }
}
