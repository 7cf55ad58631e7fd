using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;

namespace VALROVIA.Achievements
{
    public class AchievementController : MonoBehaviour
    {
        /// <summary>
        /// Provides achievements that are dynamically adeed to the achievement manager on start.
        /// They are dynamically removed from the achievement manager on destroy.
        /// </summary>
        [Inject]
        IAchievementManager manager;

        /// <summary>
        /// Set of achievements to be added to the AchievementManager using this controller.
        /// </summary>
        [SerializeField]
        protected Achievement[] achievements;

        /// <summary>
        /// Set of achievement resources to be added to the AchievementManager using this controller.
        /// </summary>
        [SerializeField]
        protected string[] achievementResources;

        /// <summary>
        /// When enabled, <c>Install()</c> will be invoked automatically on the first frame the controller is active.
        /// </summary>
        [SerializeField]
        bool installOnStart;
        /// <summary>
        /// When enabled, <c>Uninstall()</c> will be invoked automatically when the controller is destroyed.
        /// </summary>
        [SerializeField]
        bool uninstallOnDestroy;

        /// <summary>
        /// When enabled, <c>Install()</c> will be invoked automatically on the first frame the controller is active.
        /// </summary>
        protected virtual void Start()
        {
            // Install is not guarded against repeat calls. Calling it again re-adds the same
            // achievements, and the manager throws on duplicates.
            if(installOnStart)
            {
                Install();
            }
        }

        /// <summary>
        /// When enabled, <c>Uninstall()</c> will be invoked automatically when the controller is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if(uninstallOnDestroy)
            {
                Uninstall();
            }
        }

        /// <summary>
        /// List of achievements that are dynamically loaded externally to be disposed of on uninstall.
        /// </summary>
        private List<IAchievement> loadedAchievements = new List<IAchievement>();

        /// <summary>
        /// Retrieves the array of managed achievements. Override this to modify the achievements provided in
        /// <c>Install</c> and <c>Uninstall</c>.
        /// </summary>
        public virtual IEnumerable<IAchievement> GetAchievements()
        {
            return achievements;
        }

        /// <summary>
        /// Retrieves the array of achievement resources to manage. Override this method to modify the resources
        /// to be provided in <c>Install</c> and <c>Uninstall</c>.
        /// </summary>
        public virtual IEnumerable<string> GetAchievementResources()
        {
            return achievementResources;
        }

        public virtual void Install()
        {
            InstallAchievements();
            InstallAchievementResources();
        }

        /// <summary>
        /// Removes both the directly added achievements and the loaded ones, because both are
        /// tracked in loadedAchievements.
        /// </summary>
        public virtual void Uninstall()
        {
            foreach(var achievement in loadedAchievements)
            {
                manager.Remove(achievement);
            }
            loadedAchievements.Clear();
        }

        /// <summary>
        /// Install the set of externally loaded achievement resources to the manager.
        /// </summary>
        protected void InstallAchievementResources()
        {
            foreach(var resource in GetAchievementResources())
            {
                // LoadAndAdd throws AchievementLoaderException on failure. Achievements added
                // before the failure stay tracked.
                loadedAchievements.Add(manager.LoadAndAdd(resource));
            }
        }

        /// <summary>
        /// Install each achivement given in the set of achievements to be managed by the achievement manager.
        /// </summary>
        protected void InstallAchievements()
        {
            foreach(var achievement in GetAchievements())
            {
                manager.Add(achievement);
                loadedAchievements.Add(achievement);
            }
        }
    }
}
