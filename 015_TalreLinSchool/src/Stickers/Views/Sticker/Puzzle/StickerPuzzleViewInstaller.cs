/*
 * Binds the puzzle view manager as a Zenject singleton under its interfaces and its own type.
 * Settings come from the inspector only when the container reports no existing binding for them.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Stickers.Views.Sticker.Puzzle
{
	public class StickerPuzzleViewInstaller : MonoInstaller
	{
		[SerializeField]
		private StickerPuzzleViewManager.Settings settings;
		
		public override void InstallBindings()
		{
			if (!Container.HasBinding<StickerPuzzleViewManager.Settings>())
			{
				Container.BindInstance(settings);
			}

			Container.BindInterfacesAndSelfTo<StickerPuzzleViewManager>().AsSingle();
		}
	}
}
