/*
 * The component type used by Sticker entities; it declares no members.
 */
using VALROVIA.Entities;

namespace TalreLin.School.Stickers
{
    public class StickerComponent : ScriptableEntityComponent
    {
    }
}
