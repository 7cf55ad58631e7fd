/*
 * Asset that maps scene names to screen orientation setups, with a default setup used for any
 * scene not listed. ApplySettingsForScene picks the setup and copies its four autorotation flags
 * and its orientation onto Screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.ScreenOrientationManagement
{
    [CreateAssetMenu(fileName = "ScreenOrientationSettings", menuName = "TalreLin/School/ScreenOrientationSettings",
        order = 0)]
    public class ScreenOrientationSettings : ScriptableObject
    {
        /// <summary>
        /// Used for any scene that has no entry in sceneSettings.
        /// </summary>
        [SerializeField] private ScreenOrientationSetting defaultSettings;

        [SerializeField] private List<SceneScreenOrientation> sceneSettings;

        public void ApplySettingsForScene(string sceneName)
        {
            // Entries are matched through SceneField's string conversion; if a scene is listed
            // twice, the first entry wins.
            var sceneSetting = sceneSettings.FirstOrDefault(s => s.scene == sceneName);
            // An unlisted scene falls back to defaultSettings.
            ApplySettings(sceneSetting != null ? sceneSetting.setting : defaultSettings);
        }

        private static void ApplySettings(ScreenOrientationSetting settings)
        {
            // The autorotation flags are written before the orientation is set.
            Screen.autorotateToPortrait = settings.autoRotateToPortrait;
            Screen.autorotateToPortraitUpsideDown = settings.autoRotateToPortraitUpsideDown;
            Screen.autorotateToLandscapeLeft = settings.autoRotateToLandscapeLeft;
            Screen.autorotateToLandscapeRight = settings.autoRotateToLandscapeRight;
            Screen.orientation = settings.orientation;
        }

        [Serializable]
        public class SceneScreenOrientation
        {
            public SceneField scene;
            public ScreenOrientationSetting setting;
        }

        [Serializable]
        public class ScreenOrientationSetting
        {
            /// <summary>
            /// Assigned to Screen.orientation as is.
            /// </summary>
            public ScreenOrientation orientation;

            [Header("AutoRotation accepted values")]
            public bool autoRotateToLandscapeLeft;

            public bool autoRotateToLandscapeRight;
            public bool autoRotateToPortrait;
            public bool autoRotateToPortraitUpsideDown;
        }
    }
}
