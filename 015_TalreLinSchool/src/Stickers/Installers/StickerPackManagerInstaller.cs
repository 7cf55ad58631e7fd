/*
 * Binds StickerPackManager as one shared instance under its own type and each interface it
 * implements, including IInitializable.
 */
using TalreLin.School.Stickers.Packs;
using Zenject;

namespace TalreLin.School.Stickers.Installers
{
    public class StickerPackManagerInstaller : Installer<StickerPackManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<StickerPackManager>().AsSingle();
        }
    }
}
