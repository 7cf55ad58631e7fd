/*
 * Chooses whether zoom is given as a percentage or as a size.
 */
namespace VALROVIA.MultWario.Tools
{
    public enum ZoomModes
    {
        Percent,
        Size
    }
}
