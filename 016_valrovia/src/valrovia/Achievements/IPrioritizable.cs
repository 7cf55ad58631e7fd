/*
 * Gives an object a read-only integer priority.
 */
namespace VALROVIA.Achievements
{
	public interface IPrioritizable
	{
		int Priority							{ get; }
	}
}
