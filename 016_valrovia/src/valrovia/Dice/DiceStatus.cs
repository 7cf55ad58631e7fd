/*
 * Marks whether the dice are being rolled or edited.
 */
namespace VALROVIA.Dice
{
	public enum DiceStatus
	{
		Roll, Edit
	}
}
