/*
 * Forwards login, profile, diagnostics, accessibility and scene events to the injected analytics
 * service as named events and user properties. Initialize must run first. It starts the service
 * with the API key and application name, reports the scene that is already active, and sets
 * properties for any logged-in user. It then subscribes six handlers, and Dispose removes those
 * same six. Scene events are sent only for scenes named in Settings.scenes.
 */
using System;

using System.Linq;

using System.Collections.Generic;

using Zenject;

using UnityEngine.SceneManagement;
using Ralvania.Profiles;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using TalreLin.Accessibility;
using VALROVIA.Glocalization;
using VALROVIA.Persistence;
using TalreLin.Analytics;

using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Diagnostics;

using TalreLin.SceneFieldUtility;

namespace TalreLin.AccountServices.Analytics
{
    public class AnalyticsManager : IInitializable, IDisposable
    {
        [Inject]
        private IAnalytics analytics;
        [Inject]
        private IUserTypeManager userTypeManager;
        [Inject]
        private IProfileManager profileManager;
        [Inject]
        private ILoginAccessController loginAccessController;
        [Inject]
        private Settings settings;
        [Inject]
        private AccessibilityManager accessibilityManager;
        [Inject]
        private DiagnosticsReporterViewController diagnosticsReporterViewController;

        public void Initialize()
        {
            analytics.Initialize(settings.apiKey, settings.applicationName);

            var firstScene = SceneManager.GetActiveScene();

            // The first scene is already loaded before sceneLoaded is subscribed, so it is checked
            // here by hand. Matching is by name: an active scene named "Menu" is logged only if
            // some SceneField's SceneName is "Menu".
            if (settings.scenes.Any(s => s.SceneName == firstScene.name)) 
            {
                analytics.LogEvent("Load Scene", new Dictionary<string, object>{
                    {"scene_name", firstScene.name}
                });
            }

            // With no logged-in user this does nothing; properties are set later when
            // OnCurrentUserChanged fires with a user.
            InitializeUserProperties(loginAccessController.CurrentUser);

            // The launch event needs all three conditions: a real (non-stub) accessibility manager
            // that is both enabled and actived.
            if (!accessibilityManager.UseStub && accessibilityManager.IsEnabled && accessibilityManager.IsActived) {
                analytics.LogEvent("Launch With Accessibility");
            }

            diagnosticsReporterViewController.OnSendDiagnosticReport += OnSendDiagnosticReport;
            loginAccessController.OnCurrentUserChanged += InitializeUserProperties;
            profileManager.onRemoved += OnProfileRemoved;
            profileManager.onAdded += OnProfileAdded;
            profileManager.onSelected += OnProfileSelected;
            SceneManager.sceneLoaded += OnSceneLoad;
        }

        private void OnSendDiagnosticReport() 
        {
            analytics.LogEvent("Send Diagnostic Report");
        }

        /// <summary>
        /// Sets the user ID before the user_type property, so the property goes with that user. A
        /// null user skips both calls.
        /// </summary>
        private void InitializeUserProperties(IUserInfo currentUser)
        {
            if(currentUser == null)
            {
                return;
            }

            analytics.SetUserID(currentUser.Id);
            analytics.SetUserProperty("user_type", userTypeManager.UserType.ToString());
        }

        private void OnProfileSelected(IProfile profile) 
        {
            analytics.SetUserProperty("current_profile_name", profile.Nickname);
            analytics.LogEvent("Select Profile", new Dictionary<string, object>{
                {"profile_name", profile.Nickname}
            });
        }

        private void OnProfileAdded(IProfile profile) 
        {
            // The count is read when the handler runs, so it reflects the profile list as the
            // manager reports it at the time the event fires.
            analytics.SetUserProperty("profile_count", profileManager.Count());
            analytics.LogEvent("Add Profile", new Dictionary<string, object>{
                {"profile_name", profile.Nickname}
            });
        }

        private void OnProfileRemoved(IProfile profile) 
        {
            analytics.SetUserProperty("profile_count", profileManager.Count());
            analytics.LogEvent("Remove Profile", new Dictionary<string, object>{
                {"profile_name", profile.Nickname}
            });
        }

        /// <summary>
        /// The handlers must be removed here, because the static SceneManager.sceneLoaded event
        /// would otherwise keep this object referenced and still logging after the container is
        /// disposed.
        /// </summary>
        public void Dispose() 
        {
            diagnosticsReporterViewController.OnSendDiagnosticReport -= OnSendDiagnosticReport;
            loginAccessController.OnCurrentUserChanged -= InitializeUserProperties;
            profileManager.onRemoved -= OnProfileRemoved;
            profileManager.onAdded -= OnProfileAdded;
            profileManager.onSelected -= OnProfileSelected;
            SceneManager.sceneLoaded -= OnSceneLoad;

        }
        private void OnSceneLoad(Scene scene, LoadSceneMode loadSceneMode)
        {    
            if (settings.scenes.Any(s => s.SceneName == scene.name)) 
            {
                analytics.LogEvent("Load Scene", new Dictionary<string, object>{
                    {"scene_name", scene.name}
                });
            }
        }

        [System.Serializable]
        public class Settings 
        {
            public string apiKey;
            public string applicationName;
            /// <summary>
            /// Whitelist of scenes whose loads are reported, compared by SceneName against the
            /// loaded scene's name.
            /// </summary>
            public List<SceneField> scenes;
        }
    }
}
