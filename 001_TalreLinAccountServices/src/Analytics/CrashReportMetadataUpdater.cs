using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using UnityEngine.CrashReportHandler;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    /// <summary>
    /// Keeps the user type in the crash reports' user metadata.
    /// </summary>
    public class CrashReportMetadataUpdater : IInitializable, IUserTypeObserver
    {
        // Lazy: the manager is built with its observers, this one among them.
        [Inject] private LazyInject<IUserTypeManager> userTypeManager;

        public void Initialize()
        {
            OnUserType(userTypeManager.Value.UserType);
        }

        public void OnUserType(UserType userType)
        {
            CrashReportHandler.SetUserMetadata("userType", userType.ToString());
        }
    }
}
