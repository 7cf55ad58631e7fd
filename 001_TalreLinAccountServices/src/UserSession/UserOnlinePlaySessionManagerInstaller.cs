/*
 * Wires up and implements an online play session whose behaviour depends on the user type. The
 * installer binds a student manager and a teacher manager that are only injected into
 * UserPlaySessionManager, then exposes that router as the IUserPlaySessionManager. The router's
 * Select reads the current user type and returns the matching manager, and Start and Quit forward
 * to the base class's Delegate. Students start by opening a profile session for the current
 * profile, while teachers and parents load MainMenu. Both managers quit by loading ScLoginAccess
 * inside a transition.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.Transitions;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.AccountServices.UserSession
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create UserOnlinePlaySessionManagerInstaller" ,fileName = "UserOnlinePlaySessionManagerInstaller")]
    public class UserOnlinePlaySessionManagerInstaller : UserPlaySessionScriptableInstaller
    {
        public override void InstallBindings()
        {
            // WhenInjectedInto limits these two bindings so they only satisfy injection into
            // UserPlaySessionManager, not any other consumer.
            Container.Bind<UserStudentPlaySessionManager>().ToSelf().AsSingle().WhenInjectedInto<UserPlaySessionManager>();
            Container.Bind<UserTeacherPlaySessionManager>().ToSelf().AsSingle().WhenInjectedInto<UserPlaySessionManager>();
            Container.BindInterfacesTo<UserPlaySessionManager>().AsSingle();
        }
    }
    
    public class UserPlaySessionManager : Login.Multiplexer<IUserPlaySessionManager>, IUserPlaySessionManager
    {

        /// <summary>
        /// Supplies the UserType that Select reads each time it is called.
        /// </summary>
        private readonly Login.UserTypeManager userTypeManager;
        private readonly UserStudentPlaySessionManager studentSessionManager;
        private readonly UserTeacherPlaySessionManager teacherSessionManager;

        public UserPlaySessionManager(Login.UserTypeManager userTypeManager, UserStudentPlaySessionManager studentSessionManager, UserTeacherPlaySessionManager teacherSessionManager)
        {
            this.userTypeManager = userTypeManager;
            this.studentSessionManager = studentSessionManager;
            this.teacherSessionManager = teacherSessionManager;
        }
        
        /// <summary>
        /// Parent falls through to the teacher case, so parents get the teacher session flow. Any
        /// other value, such as a new enum member, reaches the throw.
        /// </summary>
        protected override IUserPlaySessionManager Select()
        {
            switch(userTypeManager.UserType)
            {
                case UserType.Student: return studentSessionManager;
                case UserType.Parent:
                case UserType.Teacher: return teacherSessionManager;
            }

            throw new ArgumentOutOfRangeException();
        }
        
        public UniTask Start()
        {
            return Delegate.Start();
        }

        public UniTask Quit()
        {
            return Delegate.Quit();
        }
    }

    public class UserStudentPlaySessionManager : IUserPlaySessionManager
    {
        private readonly IProfileManager profileManager;
        private readonly ITransitioner transitioner;
        private readonly IProfileSessionManager profileSessionManager;


        public UserStudentPlaySessionManager(IProfileManager profileManager, IProfileSessionManager profileSessionManager, ITransitioner transitioner)
        {
            this.profileManager = profileManager;
            this.profileSessionManager = profileSessionManager;
            this.transitioner = transitioner;
        }

        public UniTask Start()
        {
            // No scene is loaded here. Starting is handed to the profile session manager, using
            // whichever profile is current when this is called.
            return profileSessionManager.Start(profileManager.Current);
        }

        public async UniTask Quit()
        {
            await transitioner.Transition(async token =>
            {
                await SceneManager.LoadSceneAsync("ScLoginAccess").ToUniTask();
            });
        }
    }

    public class UserTeacherPlaySessionManager : IUserPlaySessionManager
    {
        /// <summary>
        /// The field is protected and the methods below are virtual, so a derived manager can reuse
        /// the transitioner when it overrides Start or Quit.
        /// </summary>
        protected readonly ITransitioner transitioner;

        public UserTeacherPlaySessionManager(ITransitioner transitioner)
        {
            this.transitioner = transitioner;
        }

        public virtual async UniTask Start()
        {
            await transitioner.Transition(async token =>
            {
                await SceneManager.LoadSceneAsync("MainMenu").ToUniTask();
            });
        }

        public virtual async UniTask Quit()
        {
            await transitioner.Transition(async token =>
            {
                await SceneManager.LoadSceneAsync("ScLoginAccess").ToUniTask();
            });
        }
    }
}
