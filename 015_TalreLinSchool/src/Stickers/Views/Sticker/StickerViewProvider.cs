/*
 * Supplies a sticker's view prefab by Resources path. LoadResources fills the prefab field,
 * StickerViewPrefab returns it, and UnloadResources releases the asset and clears the field when
 * one is held.
 */
using UnityEngine;

namespace TalreLin.School.Stickers.Views.Sticker
{
	public class StickerViewProvider : StickerComponent, IStickerViewProvider
	{
		[SerializeField]
		private string prefabResource;

		[SerializeField]
		private StickerView prefab;

		public StickerView StickerViewPrefab => prefab;

		public void LoadResources()
		{
			prefab = Resources.Load<StickerView>(prefabResource);
		}

		public void UnloadResources()
		{
			if (!prefab)
			{
				return;
			}

			Resources.UnloadAsset(prefab);

			prefab = null;
		}
	}
}
