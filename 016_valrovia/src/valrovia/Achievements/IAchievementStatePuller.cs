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

namespace VALROVIA.Achievements
{
	/// <summary>
	/// Pulls a state of type T.
	/// </summary>
	public interface IAchievementStatePuller<T> : IAchievementStatePuller
	{
	}
}
