/*
 * Lists six activity tool kinds stored as bytes, from Quiz at 0 through ExternGame at 5.
 */
namespace TalreLin.School.Core.Curriculum
{
    public enum ActivityToolType : byte
    {
        Quiz, Sandbox, Book, Material, MiniGame, ExternGame
    }
}
