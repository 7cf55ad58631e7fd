/*
 * Marks a pancake customer as a regular customer or as the boss.
 */
namespace VALROVIA.MultWario.Pancake
{
    public enum CustomerTypes
    {
        Customer,
        Boss
    }
}
