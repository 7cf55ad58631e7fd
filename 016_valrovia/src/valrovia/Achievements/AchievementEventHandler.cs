/*
 * Declares the callback signature for achievement events, which receives the affected achievement.
 */
namespace VALROVIA.Achievements
{
	public delegate void AchievementEventHandler(IAchievement achievement);
}
