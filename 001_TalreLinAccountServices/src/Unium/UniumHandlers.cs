using gw.unium;
using UnityEngine;

namespace TalreLin.AccountServices.Unium
{
    /// <summary>
    /// Route handlers that UniumUtility adds: the screen resolution and the memory in use.
    /// </summary>
    public static class UniumHandlers
    {
        public static void Resolution(RequestAdapter request, string path)
        {
            request.Reply($"{{\"width\":{Screen.width},\"height\":{Screen.height}}}");
        }

        public static void GetMemory(RequestAdapter request, string path)
        {
            request.Reply($"{{\"totalMemory\":{System.GC.GetTotalMemory(false)}}}");
        }
    }
}
