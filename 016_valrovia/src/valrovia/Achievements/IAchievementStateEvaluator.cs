namespace VALROVIA.Achievements
{
	/// <summary>
	/// Evaluates by comparing the Target with the state of the Source.
	/// </summary>
	public interface IAchievementStateEvaluator<T> : IAchievementTarget<T>, IAchievementSource<T>
	{
	}
}
