/*
 * Binds the inspector Settings unless a parent container already supplies one, then runs
 * StickerManagerInstaller so the manager can resolve those settings.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Stickers.Installers
{
    public class StickerManagerMonoInstaller : MonoInstaller
    {
        [SerializeField]
        [InjectOptional]
        private StickerManager.Settings settings;

        public override void InstallBindings()
        {
            if(!Container.HasBinding<StickerManager.Settings>())
            {
                Container.BindInstance(settings);
            }

            StickerManagerInstaller.Install(Container);
        }
    }
}
