/*
 * Selects between the positive and negative place-value modes.
 */
namespace TalreLin.School.Core.Tools.PlaceValueCube.Installers
{
    public enum PlaceValueMode
    {
        Positive,
        Negative
    }
}
