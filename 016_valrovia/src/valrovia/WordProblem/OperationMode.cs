/*
 * Selects division or multiplication as the operation mode.
 */
namespace VALROVIA.WordProblem
{
    public enum OperationMode
    {
        Divide,
        Multiple
    }
}
