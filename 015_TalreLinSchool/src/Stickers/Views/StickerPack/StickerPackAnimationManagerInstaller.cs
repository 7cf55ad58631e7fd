/*
 * Binds the serialized StickerPackAnimationManager instance into the Zenject container, so
 * injected fields such as StickerPackTarget's receive it.
 */
using Zenject;
using UnityEngine;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	public class StickerPackAnimationManagerInstaller : MonoInstaller
	{
		[SerializeField]
		private StickerPackAnimationManager manager;

		public override void InstallBindings()
		{
			Container.BindInstance(manager);
		}
	}
}
