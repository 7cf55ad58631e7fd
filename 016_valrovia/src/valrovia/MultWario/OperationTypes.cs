/*
 * Chooses the arithmetic operation, multiplication or addition.
 */
namespace VALROVIA.MultWario
{
    public enum OperationTypes
    {
        Multiplication,
        Addition
    }
}
