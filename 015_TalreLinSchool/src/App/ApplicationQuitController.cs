/*
 * Quits the app on Ctrl+Q, polled every frame as a Zenject ITickable.
 */
using Zenject;
using UnityEngine;
using TalreLin.AccountServices.Utilities.Quit;

namespace TalreLin.School.App
{
    public class ApplicationQuitController : ITickable
    {
        public void Tick()
        {
            var isControlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            // Q is read with GetKeyDown, so holding both keys quits once per press.
            if (isControlDown && Input.GetKeyDown(KeyCode.Q))
            {
                AppQuitUtility.Quit();
            }
        }
    }
}
