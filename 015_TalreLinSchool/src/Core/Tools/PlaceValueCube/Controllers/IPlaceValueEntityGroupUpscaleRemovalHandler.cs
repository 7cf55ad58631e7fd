/*
 * Callback that receives the group of cubes before it is upscaled.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public interface IPlaceValueEntityGroupUpscaleRemovalHandler
    {
        void BeforeGroupUpscaled(PlaceValueEntityGroup cubesToUpscale);
    }
}
