namespace VALROVIA.Achievements
{
	/// <summary>
	/// A component whose achievement is told by a text message.
	/// </summary>
	public interface IAchievementTextBased : IAchievementComponent
	{
	}
}
