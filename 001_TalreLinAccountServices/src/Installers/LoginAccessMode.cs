/*
 * Serialized asset describing a login access mode: a pro flag, a default start scene with its flow
 * controller installer, and a default profile manager installer. The properties only expose these
 * fields. BackendScriptableInstaller also reads the asset's name, where "Offline" selects the stub
 * services.
 */
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.SceneFieldUtility;
using UnityEngine;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(fileName = nameof(LoginAccessMode), menuName = "TalreLin/Account Services/Create LoginAccessMode")]
    public class LoginAccessMode : ScriptableObject
    {
        [SerializeField]
        bool isPro;

        [SerializeField]
        SceneField defaultStartScene;

        [SerializeField]
        LoginAccessFlowController defaultStartSceneController;

        [SerializeField]
        ProfileManagerScriptableInstaller defaultProfileManagerInstaller;

        public bool IsPro => isPro;
        public SceneField DefaultStartScene => defaultStartScene;
        public LoginAccessFlowController DefaultStartSceneController => defaultStartSceneController;
        public ProfileManagerScriptableInstaller DefaultProfileManagerInstaller => defaultProfileManagerInstaller;
    }
}
