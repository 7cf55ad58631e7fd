// Additions to the stand-in engine for the app services (003, 011, 021, 026, 027, 031, 032, 033), written for this
// project from their callers.
namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>The store that installed the app; a stand-alone build has none.</summary>
        public static string installerName => "";
    }
}
