/*
 * Lists three line styles: full, dotted and hidden.
 */
namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public enum LineType
    {
        Full, Dot, Hidden
    }
}
