/*
 * Interaction controller that can block and unblock interaction.
 */
namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public interface IModalInteractionController : IInteractionController
    {
        void BlockInteraction();
        void UnblockInteraction();
    }
}
