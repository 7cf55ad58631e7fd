// Stands in for the Unity engine members that part 015's Core (and the files it brings in) calls and the engine
// stand-in lacks. Written for this project from its callers in 015.
namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertions: a failed one is logged as an error (Unity does not throw by default).</summary>
    public static partial class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
                Debug.LogError("Assertion failed. Value was False. Expected: True" + (message != null ? "\n" + message : ""));
        }
    }
}

namespace UnityEngine
{
    /// <summary>A layer mask is a bit field of layers; it passes to and from int as Unity's does.</summary>
    public partial struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }
}
