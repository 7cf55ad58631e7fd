/*
 * Teacher login that waits for the wrapped controller to sign the user in, then recovers lost
 * profiles through ProfileStorageRetriever, and only then turns teacher mode on. The steps run in
 * sequence with one cancellation token. If login or retrieval throws or is cancelled, teacher mode
 * stays as it was and no user is returned.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserSession;
using TalreLin.School.Profiles;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using Ralvania.Profiles.Synchronization;
using UnityEngine;

namespace TalreLin.School.LoginAccess
{
    public class SchoolTeacherLoginAccessController : TeacherLoginAccessController 
    {
        private readonly ProfileStorageRetriever profileStorageRetriever;

        public SchoolTeacherLoginAccessController(ILoginAccessController loginAccessController, ISyncProfileManager profileManager, TeacherMode teacherMode, IUserPlaySessionManager userPlaySessionManager, DataStorageManager dataStorageManager, ProfileStorageRetriever profileStorageRetriever) 
            : base(loginAccessController, profileManager, teacherMode, userPlaySessionManager, dataStorageManager)
        {
            this.profileStorageRetriever = profileStorageRetriever;
        }

        public override async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default(CancellationToken))
        {
            Debug.Log("===> Logging in teacher");
            
            var user = await loginAccessController.Login(cancellationToken);
            // Runs only after login completes, so profile retrieval follows a finished sign-in.
            await profileStorageRetriever.RetrieveLostProfiles(cancellationToken);
            
            teacherMode.Active = true;
            
            return user;
        }
    }
}
