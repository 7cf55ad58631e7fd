/*
 * Declares events for the start and end of an interaction, each passing an IInteractionController.
 */
namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public delegate void InteractionEvent(IInteractionController interactionController);

    public interface IInteractionController
    {
        event InteractionEvent OnInteractionStart;
        event InteractionEvent OnInteractionEnd;
    }
}
