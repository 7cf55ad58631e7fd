/*
 * Keeps a profile's nickname and group membership in step with the user backend. Local profile
 * updates, reported through onInternalUpdate, set a flag. Each synchronization pass pushes the
 * nickname if that flag is set, then pulls the student record and groups back into the profile.
 * Backend exceptions are wrapped in profile synchronization exceptions that carry the failing
 * state.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using UserBackend.Student;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Backend.UserBackend;
using Debug = UnityEngine.Debug;

using ILoginAccessController = VALROVIA.LoginAccess.ILoginAccessController;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public class ProfileUserBackendSynchronizer : SynchronizerBase<IProfile>
    {
        private readonly IProfileManager profileManager;
        private readonly ILoginAccessController loginAccessController;
        private readonly IStudentService studentService;
        private readonly IGroupService groupService;
        private readonly IUserTypeManager userTypeManager;

        private bool syncing;
        private bool needsPush;

        private IProfile Profile => Entity;


        public ProfileUserBackendSynchronizer(IProfile profile,
            IProfileManager profileManager,
            ILoginAccessController loginAccessController,
            IUserTypeManager userTypeManager,
            IStudentService studentService,
            IGroupService groupService,
            IEnumerable<ISynchronizationTrigger> synchronizationTriggers)
            : base(profile, synchronizationTriggers)
        {
            this.profileManager = profileManager;
            this.loginAccessController = loginAccessController;
            this.userTypeManager = userTypeManager;
            this.studentService = studentService;
            this.groupService = groupService;

            // The handler is removed in Dispose; otherwise the profile keeps this synchronizer
            // reachable.
            profile.onInternalUpdate += OnUpdated;
        }


        public override void Dispose()
        {
            Profile.onInternalUpdate -= OnUpdated;
            base.Dispose();
        }


        /// <summary>
        /// Only marks the profile dirty; the push itself waits for the next synchronization pass.
        /// </summary>
        private void OnUpdated(IProfile profile) => needsPush = true;


        protected override async UniTask<SynchronizationState> SynchronizeState(SynchronizationState state, int requestId,
            CancellationToken cancellationToken)
        {
            try
            {
                // A pending fault is retried by running the pass again with the state recorded in
                // Fault.
                if (state == SynchronizationState.FaultPending)
                {
                    return await SynchronizeState(Fault.State, requestId, cancellationToken);
                }

                if (needsPush)
                {
                    // The flag is cleared before the push, so an update that arrives during the
                    // push sets it again and is pushed on the next pass.
                    needsPush = false;
                    await Push(cancellationToken);
                }

                // The pull runs after any push, so backend data is written into the nickname and
                // groups last in each pass.
                await Pull(cancellationToken);
                return SynchronizationState.Idle;
            }
            catch (VALROVIA.Backend.BackendExceptionBase ex)
            {
                // For a retried fault, the error is reported under the fault's recorded state, or
                // under Synchronizing when no fault is recorded.
                if (state == SynchronizationState.FaultPending)
                {
                    throw new ProfileSynchronizationException(Profile,
                        new Ralvania.Synchronization.SynchronizationException(Fault?.State ?? SynchronizationState.Synchronizing, ex));
                }

                throw new ProfileSynchronizationException(Profile,
                    new Ralvania.Synchronization.SynchronizationException(state, ex));
            }
        }



        private async UniTask Pull(CancellationToken cancellationToken)
        {
            try
            {
                var oldName = Profile.Nickname;
                // The groups request starts before the student lookup, so both run together under
                // WhenAll.
                var groupsTask = groupService.GetGroupsInfo(cancellationToken);
                var userType = userTypeManager.UserType;

                // Teachers and parents look up the student by this profile's id; any other user
                // type uses the logged-in user as the student record.
                var (student, groups) =
                    await UniTask.WhenAll(userType == UserType.Teacher ||
                                          userType == UserType.Parent
                            ? studentService.GetStudent(Profile.Id, cancellationToken)
                            : UniTask.FromResult(loginAccessController.CurrentUser as UserStudentInfo), groupsTask);

                syncing = true;
                        // Teachers and parents keep only the groups that list this profile's id, a
                        // student takes every returned group, and other user types keep their
                        // current groups.
                        Profile.SetGroups(
                            userType == UserType.Teacher || userType == UserType.Parent
                                ? groups.Where(g => g.Profiles.Any(p => p.Id == Profile.Id))
                                : userType == UserType.Student
                                    ? groups
                                    : Profile.GetGroups());
                        Profile.Nickname = student.UserName;
                        
                        // The manager is notified only when the name actually changed; a profile
                        // missing from the manager is logged instead of updated.
                        if (student.UserName != oldName)
                        {
                            if (profileManager.Contains(Profile))
                            {
                                profileManager.Update(Profile);
                            }
                            else
                            {
                                Debug.LogException(
                                    new System.InvalidOperationException(
                                        $"BugFix: synchronizing not contained {Profile}"));
                            }
                        }
            }
            finally { syncing = false; }
        }


        private async UniTask Push(CancellationToken cancellationToken)
        {
            // Only the profile id and nickname are sent to the backend.
            await studentService.UpdateStudent(new UserStudentInfo(Profile.Id, Profile.Nickname), cancellationToken);
        }
    }
}
