/*
 * An asset-menu collection of Sticker assets that adds nothing to AssetCollection.
 */
using UnityEngine;
using VALROVIA.Core;

namespace TalreLin.School.Stickers
{
	[CreateAssetMenu(fileName = "StickerBundle", menuName = "Sticker/StickerBundle", order = 0)]
	public class StickerBundle : AssetCollection<Sticker>
	{
	}
}
