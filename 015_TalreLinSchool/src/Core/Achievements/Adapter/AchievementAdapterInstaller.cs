/*
 * Zenject installer that binds the achievement adapter services as singletons and also installs
 * the sandbox question bindings. Those bindings are placed by the injected achievement menu's
 * position in the scene hierarchy.
 */
using TalreLin.School.Hub.SessionGuidelines.Sandbox.Scripts;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementAdapterInstaller : MonoInstaller
    {
        [Inject] private AchievementMenuView achievementMenu;

        public override void InstallBindings()
        {
            Container.BindInterfacesTo<AchievementAudioPlayer>().AsSingle();
            Container.BindInterfacesAndSelfTo<AchievementSaver>().AsSingle();
            Container.BindInterfacesTo<AchievementMenuViewLocalizer>().AsSingle();
            Container.BindInterfacesTo<AchievementViewLocalizer>().AsSingle();
            Container.BindInterfacesTo<AchievementAppAnalytics>().AsSingle();
            Container.BindInterfacesTo<AchievementFeedbackController>().AsSingle();
            Container.BindInterfacesTo<AchievementAppInitializer>().AsSingle();
            // Order 100 makes the initializer run after the initializables left at Zenject's
            // default order of 0.
            Container.BindInitializableExecutionOrder<AchievementAppInitializer>(100);

            // The menu's parent serves as the answer group and its grandparent as that group's
            // parent, so the menu needs two levels of ancestors here.
            Transform answerGroup = achievementMenu.transform.parent;
            Transform groupParent = answerGroup.parent;
            SandboxQuestionInstaller.Install(Container, answerGroup, groupParent);
        }
    }
}
