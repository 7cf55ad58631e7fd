using UnityEngine;

namespace TalreLin.AccountServices.Utilities.Quit
{
    public static class AppQuitUtility
    {
        /// <summary>
        /// Ends the application; in the editor it only logs, since Application.Quit is ignored there.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Quit application");
            Application.Quit();
        }
    }
}
