using System;
using TalreLin.AccountServices.Utilities;
using UniRx;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.AppVersion.UpdateNotifier
{
    /// <summary>
    /// Tells its view whether the app must be updated (the latest release asks for a higher minimal version than the
    /// running one). Once the user has clicked the notice it shows as seen, until a higher minimal version comes; the
    /// version seen is kept in the app storage.
    /// </summary>
    public class AppUpdateNotifierViewController : IInitializable, IDisposable
    {
        [Serializable]
        public class State
        {
            public string seenMinimalVersion;
        }

        private const string storageKey = "AppUpdateNotifierState";

        private readonly IAppUpdateNotifierView view;
        private readonly AppVersionManager versionManager;
        private readonly IFullDataStorage storage;
        private IDisposable subscription;

        public AppUpdateNotifierViewController(IAppUpdateNotifierView view, AppVersionManager versionManager, IFullDataStorage storage)
        {
            this.view = view;
            this.versionManager = versionManager;
            this.storage = storage;
        }

        public void Initialize()
        {
            view.OnClick += OnClick;
            subscription = versionManager.MinimalVersion.Subscribe(_ => Refresh());
        }

        public void Dispose()
        {
            view.OnClick -= OnClick;
            subscription?.Dispose();
        }

        private void OnClick()
        {
            if (!versionManager.IsOutdated)
                return;
            storage.Set(storageKey, new State { seenMinimalVersion = versionManager.MinimalVersion.Value.ToString() });
            Refresh();
        }

        private void Refresh()
        {
            if (!versionManager.IsOutdated)
                view.State = AppUpdateNotifierViewState.UpToDate;
            else if (storage.GetSafe<State>(storageKey)?.seenMinimalVersion == versionManager.MinimalVersion.Value.ToString())
                view.State = AppUpdateNotifierViewState.AvailableUpdateSeen;
            else
                view.State = AppUpdateNotifierViewState.AvailableUpdate;
        }
    }
}
