/*
 * Stores the advancement levels as the byte character codes 'B' and 'I'.
 */
namespace TalreLin.School.Core.Curriculum
{
    public enum ActivityAdvancementType : byte
    {
        Basic = (byte)'B', Intermediate = (byte)'I'
    }
}
