using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers 
{
    /// <summary>
    /// Non-generic base, so an installer asset can hold any of them: it must bind the factory of
    /// profile state managers.
    /// </summary>
    public abstract class ProfileStateManagerScriptableInstaller : StandaloneScriptableInstaller<IFactory<IProfileSession, IProfileStateManager>>
    {
    }

    /// <summary>
    /// Base for installers whose only job is to choose the concrete IProfileStateManager type T.
    /// </summary>
    public abstract class ProfileStateManagerScriptableInstaller<T> : ProfileStateManagerScriptableInstaller where T : IProfileStateManager 
    {
        public override void InstallBindings()
        {
            // One factory per container turns an IProfileSession into a new state manager of type
            // T.
            Container.BindIFactory<IProfileSession, IProfileStateManager>()
                .To<T>()
                .AsSingle();
        }
    }
}
