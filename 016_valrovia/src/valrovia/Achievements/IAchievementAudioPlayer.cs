/*
 * Lets an achievement component play the achievement's audio.
 */
namespace VALROVIA.Achievements
{
	public interface IAchievementAudioPlayer : IAchievementComponent
	{
		void Play();
	}
}
