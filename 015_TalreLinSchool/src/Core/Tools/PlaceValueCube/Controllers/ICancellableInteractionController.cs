/*
 * Interaction controller whose current interaction can be cancelled.
 */
namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public interface ICancellableInteractionController : IInteractionController
    {
        void CancelInteraction();
    }
}
