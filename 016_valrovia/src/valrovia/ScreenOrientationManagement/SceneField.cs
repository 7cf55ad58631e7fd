/*
 * Serializable scene reference whose implicit string conversion returns the stored scene name, so
 * it can be compared directly with a scene name.
 */
namespace VALROVIA.ScreenOrientationManagement
{
    [System.Serializable]
    public class SceneField
    {
        [UnityEngine.SerializeField]
        private UnityEngine.Object sceneAsset;
        [UnityEngine.SerializeField]
        private string sceneName = "";

        public string SceneName => sceneName;

        public static implicit operator string(SceneField sceneField) => sceneField.SceneName;
    }
}
