/*
 * Hub configuration asset made of serialized display flags plus read-only accessors for prefabs
 * and sprites held in a separate HubConfigAssetBundle. Load fetches the bundle from product
 * resources and Unload releases it. Every bundle-backed property dereferences it, so those
 * properties throw a NullReferenceException before Load or after Unload.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using TalreLin.School.Products;

namespace TalreLin.School.Hub
{
    [CreateAssetMenu(fileName = "HubConfig", menuName = "We Want To Create/HubConfig", order = 1)]
    public class HubConfig : ScriptableObject
    {
        HubConfigAssetBundle assetBundle;

        public void Load(IProductResourceLoader loader)
        {
            assetBundle = loader.LoadProduct<HubConfigAssetBundle>("Navigation/HubConfigAssetBundle", false);
        }
        public void Unload()
        {
            // Releases the bundle asset and clears the reference, so Load must run again before
            // the accessors work.
            Resources.UnloadAsset(assetBundle);
            assetBundle = null;
        }

        #region HubConfigAssetBundle

        public GameObject digipadSkinn { get { return assetBundle.digipadSkinn; } }
        public GameObject avatar { get { return assetBundle.avatar; } }
        public GameObject progressionLine { get { return assetBundle.progressionLine; } }

        public List<Sprite> startedAtLevelSprites { get { return assetBundle.startedAtLevelSprites; } }

        public GameObject sessionTitleBar { get { return assetBundle.sessionTitleBar; } }
        public GameObject chapterTitleBar { get { return assetBundle.chapterTitleBar; } }
        #endregion

        /// <summary>
        /// Plain serialized settings; these initializers are only defaults, and values stored in
        /// the asset take precedence.
        /// </summary>
        public bool displayStartedAtLevel = true;
        public bool displayStartedLabs = true;

        public bool slateInHub = true;

        public bool displayLevelNamesFromBeginning = false;
        public bool displayBothNamesInSessionList = false;
        public bool displayChapterAndSessionOnly = false;
        public bool childrenSeeSessionNumberFromBeginning = false;
        public bool displayMagnifier = false;
        public bool scaleTheLastLevelSprite = false;

        public bool ShowProfSandboxes = true;
        /// <summary>
        /// Keeps values saved under the old field name ShowProfQuizz when the asset is
        /// deserialized.
        /// </summary>
        [FormerlySerializedAs("ShowProfQuizz")]
        public bool ShowProfQuizzes = true;
        public bool ShowProfThemes = true;
        public bool ShowProfBooks = true;
        public bool ShowProfMinigames = true;

        public float scaleOfTheLastLevelSprite = 3f;
        public int numberOfHiddenChapters = 0;
    }
}
