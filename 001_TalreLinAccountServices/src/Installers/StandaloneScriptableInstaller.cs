/*
 * Base for scriptable installers that can run against a given container. Each subclass declares
 * which component type it provides. Install injects the installer, runs InstallBindings, and then
 * asserts that the container binds that type.
 */
using System;
using TalreLin.AccountServices.UserSession;
using ModestTree;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    public abstract class StandaloneScriptableInstaller : ScriptableObjectInstaller
    {
        public abstract Type GetComponentType();
        public abstract void Install(DiContainer container);
    }

    public abstract class StandaloneScriptableInstaller<T> : StandaloneScriptableInstaller
    {
        public override Type GetComponentType()
        {
            return typeof(T);
        }

        public override void Install(DiContainer container)
        {
            // Injection comes first so the injected members that InstallBindings relies on are
            // set.
            container.Inject(this);
            InstallBindings();
            
            // Fails when InstallBindings left T unbound.
            Assert.That(container.HasBinding<T>(), GetType().Name + " does not bind a type " + typeof(T).Name);
        }
    }
}
