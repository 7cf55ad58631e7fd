/*
 * Declares a subclass of AchievementComponent that adds no members.
 */
namespace VALROVIA.Achievements
{
    public class AchievementViewComponent : AchievementComponent { }
}
