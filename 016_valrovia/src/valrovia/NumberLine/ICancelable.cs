/*
 * Marks an object that can be cancelled through Cancel.
 */
namespace VALROVIA.NumberLine
{
	public interface ICancelable
	{
		void Cancel();
	}
}
