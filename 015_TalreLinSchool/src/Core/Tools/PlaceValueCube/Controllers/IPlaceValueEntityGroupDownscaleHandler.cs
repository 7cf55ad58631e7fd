/*
 * Callback that receives the downscaled cube together with the array of new cubes created from it.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public interface IPlaceValueEntityGroupDownscaleHandler
    {
        void PlaceValueEntityGroupDownscaled(Entity.PlaceValueCube downscaledCube, Entity.PlaceValueCube[] newCubesCreated);
    }
}
