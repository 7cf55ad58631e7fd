/*
 * Declares no members of its own, so anything this component does comes from StickerComponent.
 */
namespace TalreLin.School.Stickers.Components
{
    public class StickerPuzzle : StickerComponent
    {
    }
}
