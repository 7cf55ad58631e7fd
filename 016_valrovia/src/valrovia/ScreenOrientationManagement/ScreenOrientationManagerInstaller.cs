/*
 * Binds ScreenOrientationManager as one shared instance under its interfaces, so Zenject runs its
 * Initialize and Dispose.
 */
using Zenject;

namespace VALROVIA.ScreenOrientationManagement
{
    public class ScreenOrientationManagerInstaller : Zenject.Installer<ScreenOrientationManagerInstaller>
    {
        public override void InstallBindings()
        {
            this.Container.BindInterfacesTo<ScreenOrientationManager>().AsSingle();
        }
    }
}
