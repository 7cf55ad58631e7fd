/*
 * Offers teachers a button that opens the AlgoDance activity in a browser. Start wires the button
 * and shows it only while teacher mode is active, ComputeConfig keeps the config, and a click
 * opens the settings URL with the UI culture name and the config level as query parameters.
 */
using System;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Activities.Sandbox;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Activities.AlgoDance_Sandbox
{
    public class AlgoDanceSandbox :
        ActivitySandboxController<AlgoDanceSandboxConfig>
    {
        [Inject]
        private TeacherMode teacherMode;

        [SerializeField]
        private Button launchButton;
        
        /// <summary>
        /// Injection is optional, so the serialized Settings default stays when nothing is bound.
        /// </summary>
        [SerializeField]
        [Inject(Optional = true)] 
        private Settings algoDanceSettings;
        
        [Inject]
        private LocaleManager localeManager;

        [Serializable]
        private class Settings
        {
            public string url = "http://assets.learning.example/2020/algodance/";
        }

        private AlgoDanceSandboxConfig config;

        protected override void Start()
        {
            base.Start();
            
            this.launchButton.onClick.AddListener(OnClickHandler);
            this.launchButton.gameObject.SetActive(teacherMode.Active);
        }

        private void OnDestroy()
        {
            // Removes the listener added in Start so the button no longer calls into this
            // destroyed component.
            this.launchButton.onClick.RemoveListener(OnClickHandler);
        }

        public override void ComputeConfig(AlgoDanceSandboxConfig config)
        {
            base.ComputeConfig(config);
            this.config = config;
        }

        private void OnClickHandler()
        {
            // Clicks before ComputeConfig has stored a config do nothing.
            if (this.config != null)
            {
                Application.OpenURL(
                    $"{algoDanceSettings.url}?lang={localeManager.CurrentLocaleUI.CultureName}&level={config.Level}");
            }
        }
    }
}
