/*
 * Quits the application on the frame Escape goes down, checked on each Zenject tick.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.MainMenu.Escape
{
    public class QuitApplicationOnEscapeController : ITickable
    {
        public void Tick()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
                Application.Quit();
        }
    }
}
