/*
 * Zenject installer that binds a ControlPanelSettings asset picked for the current activity.
 * LoadControlPanelSettings tries names from most to least specific: the activity's fully qualified
 * name, then in a session the Session, Theme and Chapter names, then the activity's plain name.
 * The first asset found wins. Without a current activity, or when no name matches, the bound
 * instance is null. Both injected fields must be set before InstallBindings runs.
 */
using System.IO;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Products;
using UnityEngine;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    public class ControlPanelSettingsInstaller : MonoInstaller
    {
        [Inject]
        private StatusManager statusManager;
        [Inject]
        private IProductResourceLoader resourceLoader;

        [SerializeField]
        private ControlPanelSettings controlPanelSettings;

        public override void InstallBindings()
        {
            // This replaces any asset assigned in the inspector with the one loaded here.
            controlPanelSettings = LoadControlPanelSettings();
            Container.Bind<ControlPanelSettings>().FromInstance(controlPanelSettings);
        }

        private ControlPanelSettings LoadControlPanelSettings()
        {
            ControlPanelSettings settings = null;

            if (statusManager.Status.CurrentActivity == null)
            {
                return settings;
            }
            // set default path
            string settingsFileName = statusManager.Status.CurrentActivity.FullyQualifiedName();
            settings = LoadSettings(settingsFileName);

            // For example, chapter 2, theme 3, session 1 give the fallbacks Session_2_3_1, then
            // Theme_2_3, then Chapter_2.
            if (statusManager.Status.InSession)
            {
                var chapter = statusManager.Status.LaunchedSession.Theme.Chapter.GetHumanIndex();
                var theme = statusManager.Status.LaunchedSession.Theme.GetHumanIndex();
                var session = statusManager.Status.LaunchedSession.GetHumanIndex();

                if (settings == null)
                {
                    settingsFileName = $"Session_{chapter}_{theme}_{session}";
                    settings = LoadSettings(settingsFileName);
                }

                if (settings == null)
                {
                    settingsFileName = $"Theme_{chapter}_{theme}";
                    settings = LoadSettings(settingsFileName);
                }

                if (settings == null)
                {
                    settingsFileName = $"Chapter_{chapter}";
                    settings = LoadSettings(settingsFileName);
                }
            }

            // This last fallback is also the second attempt when the activity is not in a session.
            if (settings == null)
            {
                settingsFileName = statusManager.Status.CurrentActivity.Name;
                settings = LoadSettings(settingsFileName);
            }

            return settings;
        }

        private ControlPanelSettings LoadSettings(string settingsName)
        {
            // The name is resolved inside a ControlPanelSettings folder, for example
            // ControlPanelSettings/Chapter_2.
            return resourceLoader.LoadProduct<ControlPanelSettings>(Path.Combine("ControlPanelSettings", settingsName), true);
        }
    }
}
