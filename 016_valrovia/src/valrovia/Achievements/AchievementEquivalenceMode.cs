/*
 * Names two ways achievement values can be matched: by equality or by comparison.
 */
namespace VALROVIA.Achievements
{
    public enum AchievementEquivalenceMode
    {
        Equatable,
        Comparable,
    }
}
