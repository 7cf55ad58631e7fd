/*
 * Callback that receives the new PlaceValueEntityColorMode.
 */
namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public interface IPlaceValueEntityColorModeHandler
    {
        void OnPlaceValueEntityColorModeChanged(PlaceValueEntityColorMode colorMode);
    }
}
