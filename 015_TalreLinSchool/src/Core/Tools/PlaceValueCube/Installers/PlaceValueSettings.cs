/*
 * A ScriptableObject groups the spawn, pool and cube settings for one number mode. The installer
 * chooses the positive or the negative asset from the current activity's CSV config, sizes every
 * pool from the spawn maximum, and binds the three settings objects and the chosen mode into the
 * Zenject container. Any case it cannot decide ends in Positive mode.
 */
using System.Linq;
using TalreLin.School.Activities.PlaceValueBuilder_Quiz;
using TalreLin.School.Activities.PlaceValueBuilder_Sandbox;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Core.Tools.EntitySystem.Spawner;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using UnityEngine;
using Zenject;
using static TalreLin.School.Core.Tools.EntitySystem.Spawner.EntitySpawnerBase;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Installers
{
    [CreateAssetMenu(fileName = "PlaceValueSettings", menuName = "TalreLin/School/PlaceValue/PlaceValueSettings")]
    public class PlaceValueSettings : ScriptableObject
    {
        [SerializeField]
        public Settings spawnSettings;
        [SerializeField]
        public PlaceValueEntityPoolManager.Settings poolSettings;
        [SerializeField]
        public PlaceValueEntityManager.Settings cubeSettings;
    }

    public class PlaceValueSettingsInstaller : MonoInstaller
    {
        [Inject]
        protected StatusManager statusManager;

        [Inject]
        private ConfigManager configBank;

        [SerializeField]
        private PlaceValueSettings positiveSettings;
        
        [SerializeField]
        private PlaceValueSettings negativeSettings;

        public override void InstallBindings()
        {
            // Starts as the positive asset, so a mode the switch does not handle keeps positive
            // settings.
            var settings = positiveSettings;

            var mode = GetPlaceValueMode();
            switch (mode)
            {
                case PlaceValueMode.Positive:
                    settings = positiveSettings;
                    break;
                case PlaceValueMode.Negative:
                    settings = negativeSettings;
                    break;
            }

            foreach (var pool in settings.poolSettings.Pools)
            {
                // Each pool is sized as the spawn maximum divided by the power of ten for its
                // place; for instance, a maximum of 1000 over a power of 100 gives 10 cubes.
                pool.poolSize = settings.spawnSettings.max / pool.place.GetPow10();
            }
            // Called by hand because the pools were changed after Unity's own deserialization had
            // already run.
            settings.poolSettings.OnAfterDeserialize();

            // The mode is bound too, so it can be injected alongside the settings.
            Container.BindInstances(settings.spawnSettings, settings.poolSettings, settings.cubeSettings, mode);
        }

        private PlaceValueMode GetPlaceValueMode()
        {
            // Without a status manager or a status there is no activity to read, so the mode
            // defaults to Positive.
            if (statusManager?.Status == null)
            {
                return PlaceValueMode.Positive;
            }

            var fullyQualifiedName = statusManager.Status.CurrentActivity?.FullyQualifiedName();
            // A config is read only while inside an activity and only if the config bank has one
            // under that activity's name.
            if (statusManager.Status.InActivity && configBank.IsPresent(fullyQualifiedName))
            {
                string csvConfig;
                try
                {
                    // The quiz and sandbox configs are told apart by whether a
                    // PlaceValueBuilder_Quiz object exists in the scene, and only the first row of
                    // the parsed CSV decides the mode.
                    csvConfig = AppUtils.CleanCSVFile(configBank.LoadConfig(fullyQualifiedName, false));

                    // Assume activity mode
                    if (FindObjectOfType<PlaceValueBuilder_Quiz>()) // As opposed to sandbox and challenge etc...
                    {
                        var pvbQuizConfigs = AppUtils.CSVToConfig<PlaceValueBuilderQuizConfig>(csvConfig);
                        var cfg = pvbQuizConfigs.FirstOrDefault();
                        if (cfg != null)
                        {
                            // DecimalMode selects the negative settings.
                            return cfg.DecimalMode ? PlaceValueMode.Negative : PlaceValueMode.Positive;
                        }
                    }
                    else
                    {
                        var pvbSandboxConfigs = AppUtils.CSVToConfig<PlaceValueBuilderSandboxConfig>(csvConfig);
                        var cfg = pvbSandboxConfigs.FirstOrDefault();
                        if (cfg != null)
                        {
                            return cfg.DecimalMode ? PlaceValueMode.Negative : PlaceValueMode.Positive;
                        }
                    }
                }
                catch
                {
                    // Any failure while loading, cleaning or parsing only logs a warning; control
                    // then falls through to Positive.
                    Debug.LogWarning($"Config {fullyQualifiedName} is incompatible with PlaceValueSettingsInstaller, falling back to not decimal mode");
                }
            }

            // Also reached when the config parses to no rows.
            return PlaceValueMode.Positive;
        }
    }
}
