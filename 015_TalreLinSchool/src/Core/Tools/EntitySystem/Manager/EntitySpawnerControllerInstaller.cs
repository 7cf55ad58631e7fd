/*
 * Zenject installer that binds one shared EntitySpawnerControllerManager instance, as itself and
 * as each interface it implements.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.EntitySystem.Manager
{
    public class EntitySpawnerControllerInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<EntitySpawnerControllerManager>().AsSingle();
        }
    }
}
