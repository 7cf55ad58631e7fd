namespace VALROVIA.Achievements
{
	public interface IAchievementStatePuller : IAchievementComponent
	{
		/// <summary>
		/// This direction is opposite to IAchievementStatePusher.PushState.
		/// </summary>
		void PullState();
	}
}
