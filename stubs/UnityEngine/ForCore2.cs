// Stands in for the Unity engine members that part 015's Core activity base, quiz views and feedback players call and
// the engine stand-in lacks (IMGUI box and text area, a particle system's live particle count).
// Written for this project from its callers in 015 (ActivityController.2, FeedbackPlayer, _Quarantine).
namespace UnityEngine
{
    public static partial class GUI
    {
        public static void Box(Rect position, string text) { }
        public static string TextArea(Rect position, string text) => text;
    }

    public sealed partial class ParticleSystem
    {
        /// <summary>The stand-in simulates no particles, so none are alive.</summary>
        public int particleCount => 0;
    }
}
