using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
    /// <summary>
    /// Binds the scene's ModelisationSbx2.Settings, which the sandbox controller injects.
    /// </summary>
    public class ModelisationSbx2Installer : MonoInstaller
    {
        [SerializeField]
        private ModelisationSbx2.Settings settings = new ModelisationSbx2.Settings();

        public override void InstallBindings()
        {
            Container.BindInstance(settings);
        }
    }
}
