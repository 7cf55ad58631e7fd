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
        [Inject] private IUserTypeManager userTypeManager;

        public void Initialize()
        {
            OnUserType(userTypeManager.UserType);
        }

        public void OnUserType(UserType userType)
        {
            CrashReportHandler.SetUserMetadata("userType", userType.ToString());
        }
    }
}
