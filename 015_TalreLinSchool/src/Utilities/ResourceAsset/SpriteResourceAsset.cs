/*
 * Makes ResourceAsset<Sprite> a concrete asset type that the editor's Create menu can create.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.ResourceAsset
{
    [CreateAssetMenu(menuName = "Studio Tools/Resources/SpriteResourceAsset", fileName = "SpriteResourceAsset")]
    public class SpriteResourceAsset : ResourceAsset<Sprite>
    {
    }
}
