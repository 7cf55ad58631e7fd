/*
 * Chooses whether to show a short sequence or the whole of it.
 */
namespace VALROVIA.MultWario.SuperPolice
{
    public enum ShowSequenceModes
    {
        Short,
        All
    }
}
