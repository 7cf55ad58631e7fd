/*
 * Fills an achievement view from one achievement's data.
 */
namespace VALROVIA.Achievements
{
	public interface IAchievementViewConditioner
	{
		void Condition(IAchievement achievement, IAchievementView view);
	}
}
