/*
 * Lets an achievement component report, through Evaluate, whether its condition holds.
 */
namespace VALROVIA.Achievements
{
	public interface IAchievementEvaluator : IAchievementComponent
	{
		bool Evaluate();
	}
}
