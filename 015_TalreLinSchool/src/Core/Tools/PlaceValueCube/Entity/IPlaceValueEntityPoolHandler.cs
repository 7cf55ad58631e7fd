/*
 * Callback that receives the array of cube instances when their pool is created.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Entity
{
    public interface IPlaceValueEntityPoolHandler
    {
        void OnPlaceValueEntityPoolCreated(PlaceValueCube[] instances);
    }
}
