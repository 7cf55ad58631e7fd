/*
 * In dev environments only, switches the inspector-assigned ConsoleDisplay on and lets a shake
 * open it. It binds nothing, and outside dev the console's settings are left as they are.
 */
using Consolation;
using TalreLin.School.Products;
using UnityEngine;
using Zenject;

namespace TalreLin.School.App.Installers
{
    public class ConsoleDisplayInstaller : MonoInstaller<ConsoleDisplayInstaller>
    {
        [Inject] ProductEnvironmentSettings productEnvironmentSettings;

        [SerializeField] ConsoleDisplay console;

        public override void InstallBindings()
        {
            if (productEnvironmentSettings.isDev)
            {
                console.active = true;
                console.shakeToOpen = true;
            }
        }
    }
}
