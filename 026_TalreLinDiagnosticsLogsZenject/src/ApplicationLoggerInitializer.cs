/*
 * Initializes the injected application logger during installation itself; the bound
 * IApplicationLogger must also implement IInitializable, or the cast throws.
 */
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject
{
    public class ApplicationLoggerInitializer : Installer<ApplicationLoggerInitializer>
    {
        [Inject] private IApplicationLogger applicationLogger;

        public override void InstallBindings()
        {
            ((IInitializable)this.applicationLogger).Initialize();
        }
    }
}
