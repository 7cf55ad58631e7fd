/*
 * Lists three size categories, from big down to small.
 */
namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public enum SizeType
    {
        Big, Medium, Small
    }
}
