/*
 * Loads achievements from a resource string; Supports says whether this loader can handle that
 * resource.
 */
namespace VALROVIA.Achievements
{
	public interface IAchievementLoader
	{
		bool Supports(string achievementResource);
		IAchievement Load(string achievementResource);
	}
}
