namespace VALROVIA.Achievements
{
	public interface IAchievementStatePusher : IAchievementComponent
	{
		/// <summary>
		/// This direction is opposite to IAchievementStatePuller.PullState.
		/// </summary>
		void PushState();
	}
}
