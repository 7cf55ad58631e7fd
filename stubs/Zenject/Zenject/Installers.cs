// Stand-in for Zenject's installers (Installer<...>, MonoInstaller, ScriptableObjectInstaller), written for this
// project from its callers. An installer gets its Container injected, then InstallBindings adds its bindings to it.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public partial interface IInstaller
    {
        void InstallBindings();
        bool IsEnabled { get; }
    }

    public abstract partial class InstallerBase : IInstaller
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container => _container;
        public virtual bool IsEnabled => true;
        public abstract void InstallBindings();
    }

    public abstract partial class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) => container.Instantiate<TDerived>().InstallBindings();
    }

    public abstract partial class Installer<TParam1, TDerived> : InstallerBase where TDerived : Installer<TParam1, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1) =>
            container.InstantiateExplicit<TDerived>(new List<TypeValuePair> { new TypeValuePair(typeof(TParam1), p1) }).InstallBindings();
    }

    public abstract partial class Installer<TParam1, TParam2, TDerived> : InstallerBase where TDerived : Installer<TParam1, TParam2, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2) =>
            container.InstantiateExplicit<TDerived>(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2),
            }).InstallBindings();
    }

    public abstract partial class Installer<TParam1, TParam2, TParam3, TDerived> : InstallerBase
        where TDerived : Installer<TParam1, TParam2, TParam3, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2, TParam3 p3) =>
            container.InstantiateExplicit<TDerived>(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2), new TypeValuePair(typeof(TParam3), p3),
            }).InstallBindings();
    }

    public abstract partial class Installer<TParam1, TParam2, TParam3, TParam4, TDerived> : InstallerBase
        where TDerived : Installer<TParam1, TParam2, TParam3, TParam4, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4) =>
            container.InstantiateExplicit<TDerived>(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2),
                new TypeValuePair(typeof(TParam3), p3), new TypeValuePair(typeof(TParam4), p4),
            }).InstallBindings();
    }

    public abstract partial class MonoInstallerBase : MonoBehaviour, IInstaller
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container => _container;
        public virtual bool IsEnabled => enabled;
        public virtual void InstallBindings() { }

        // Unity shows the enabled box only for behaviours with Start; installers may override it.
        public virtual void Start() { }
    }

    public partial class MonoInstaller : MonoInstallerBase { }

    public partial class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
        /// <summary>Instantiates the installer prefab found at Resources/Installers/TDerived and installs it.</summary>
        public static TDerived InstallFromResource(DiContainer container) => InstallFromResource("Installers/" + typeof(TDerived).Name, container);

        public static TDerived InstallFromResource(string resourcePath, DiContainer container)
        {
            var installer = container.InstantiatePrefabResourceForComponent<TDerived>(resourcePath);
            installer.InstallBindings();
            return installer;
        }
    }

    public partial class ScriptableObjectInstallerBase : ScriptableObject, IInstaller
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container => _container;
        public virtual bool IsEnabled => true;
        public virtual void InstallBindings() { }
    }

    public partial class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }

    public partial class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
        public static TDerived InstallFromResource(DiContainer container) => InstallFromResource("Installers/" + typeof(TDerived).Name, container);

        public static TDerived InstallFromResource(string resourcePath, DiContainer container)
        {
            var installer = container.InstantiateScriptableObjectResource<TDerived>(resourcePath);
            installer.InstallBindings();
            return installer;
        }
    }

    public partial class ScriptableObjectInstaller<TParam1, TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TParam1, TDerived>
    {
        public static TDerived InstallFromResource(string resourcePath, DiContainer container, TParam1 p1)
        {
            var installer = container.InstantiateScriptableObjectResource<TDerived>(resourcePath, new object[] { new TypeValuePair(typeof(TParam1), p1) });
            installer.InstallBindings();
            return installer;
        }
    }
}
