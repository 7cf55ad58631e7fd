// Stand-in for Consolation's in-game log console (ConsoleDisplay), written for this project from its callers:
// the app installers only switch it on and let it open on a shake.
using UnityEngine;

namespace Consolation
{
    public partial class ConsoleDisplay : MonoBehaviour
    {
        /// <summary>Whether the console shows.</summary>
        public bool active;

        /// <summary>Whether shaking the device opens the console.</summary>
        public bool shakeToOpen;
    }
}
