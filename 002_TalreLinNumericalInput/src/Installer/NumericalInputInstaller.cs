/*
 * Zenject installer binding one shared multiplexer instance to itself and to every interface it
 * implements.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.NumericalInput.Installer
{
    public class NumericalInputInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<NumericalInputMultiplexer>().AsSingle();
        }
    }
}
