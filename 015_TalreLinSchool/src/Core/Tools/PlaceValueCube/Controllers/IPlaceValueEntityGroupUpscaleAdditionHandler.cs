/*
 * Callback that receives the list of new cubes created when a group is upscaled.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public interface IPlaceValueEntityGroupUpscaleAdditionHandler
    {
        void GroupUpscaled(List<Entity.PlaceValueCube> newCubesCreated);
    }
}
