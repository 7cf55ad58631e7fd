/*
 * Declares the two bundle modes, standard and external.
 */
namespace VALROVIA.Glocalization
{
    public enum LocalizationBundleMode
    {
        Standard,
        External
    }
}
