/*
 * Exposes a settable stateable source of type T for an achievement.
 */
using VALROVIA.Core;

namespace VALROVIA.Achievements
{
	public interface IAchievementSource<T>
	{
		IStateable<T> Source					{ get; set; }
	}
}
