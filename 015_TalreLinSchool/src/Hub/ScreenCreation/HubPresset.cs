/*
 * ScriptableObject asset that gathers the prefabs and colours used to build hub screens. It holds
 * container prefabs, full-size and small card prefabs, small variants without stars, a hidden-card
 * prefab and a separator. Screen builders receive it as their presets.
 */
using UnityEngine;

namespace TalreLin.School.Hub.ScreenCreation
{
    /// <summary>
    /// CreateAssetMenu lets an instance of this asset be made from the Unity Create menu under this
    /// path.
    /// </summary>
    [CreateAssetMenu(fileName = "HubPresset", menuName = "We Want To Create/Hub/HubPresset", order = 1)]
    public class HubPresset : ScriptableObject
    {
        public GameObject quizGroupContainerPrefab;

        public GameObject mainContainerPrefabForSession;
        public GameObject sessionStarPrefabForSession;
        public GameObject mainContainerPrefab;
        public GameObject sessionWithTitlePrefab;
        public GameObject hiddenSession;

        public GameObject bookCardPrefab;
        public GameObject sandboxCardPrefab;
        public GameObject gameCardPrefab;
        public GameObject quizCardPrefab;
        public GameObject smallSandboxCardPrefab;
        public GameObject smallQuizCardPrefab;
        public GameObject smallSandboxCardWithoutStarPrefab;
        public GameObject smallGameCardWithoutStarPrefab;
        public GameObject smallQuizCardWithoutStarPrefab;
        public GameObject smallBookCardWithoutStarPrefab;
        public GameObject smallCardHiddenPrefab;

        public GameObject cardSeparator;

        /// <summary>
        /// Both colours are plain serialized values, and nothing in this class applies them.
        /// </summary>
        public Color shadowSession;
        public Color shadowTitle;
    }
}
