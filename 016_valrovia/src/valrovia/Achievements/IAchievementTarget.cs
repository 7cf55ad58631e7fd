/*
 * Exposes a settable target of type T for an achievement.
 */
namespace VALROVIA.Achievements
{
	public interface IAchievementTarget<T>
	{
		T Target								{ get; set; }
	}
}
