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

namespace VALROVIA.Achievements
{
	/// <summary>
	/// Pushes a state of type T.
	/// </summary>
	public interface IAchievementStatePusher<T> : IAchievementStatePusher
	{
	}
}
