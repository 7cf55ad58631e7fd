/*
 * Registers StickerManager and StickerInstanceManager as single shared instances, each bound to
 * its own type and to every interface it implements.
 */
using Zenject;

namespace TalreLin.School.Stickers.Installers
{
    public class StickerManagerInstaller : Installer<StickerManagerInstaller>
    {
        [Inject]
        StickerManager.Settings managerSettings;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<StickerManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<StickerInstanceManager>().AsSingle();
        }
    }
}
