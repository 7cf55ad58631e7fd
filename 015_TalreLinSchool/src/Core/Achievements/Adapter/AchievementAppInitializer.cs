/*
 * Loads the current activity's achievements into the achievement manager at startup. It keeps the
 * achievement menu active only while at least one achievement exists. Initialize loads each
 * resource, logging and skipping any that throw AchievementLoaderException, then hides the menu if
 * nothing loaded. Afterwards it subscribes to added and removed events so later changes re-check
 * visibility; Dispose unsubscribes.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Progression;
using TalreLin.School.Products;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementAppInitializer : IInitializable, System.IDisposable
    {
        [Inject] private IAchievementManager achievementManager;
        [Inject] private AchievementMenuViewManager achievementViewManager;
        [Inject] private StatusManager statusManager;
        [Inject] private IProductInfo productInfo;

        public void Initialize()
        {
            foreach (var resource in GetAchievementResources())
            {
                try
                {
                    achievementManager.LoadAndAdd(resource);
                }
                catch (AchievementLoaderException e)
                {
                    // Logging instead of rethrowing lets the remaining resources still load after
                    // one fails.
                    Debug.LogException(e);
                }
            }

            if (!achievementManager.Achievements.Any())
            {
                achievementViewManager.AchievementMenuView.gameObject.SetActive(false);
            }

            achievementManager.onAchievementAdded += RefreshAchievementPanel;
            achievementManager.onAchievementRemoved += RefreshAchievementPanel;
        }

        private void RefreshAchievementPanel(IAchievement _achievement)
        {
            // The null-conditional chain turns this into a no-op when the view manager, its menu
            // view or the game object reference is null.
            achievementViewManager?.AchievementMenuView?.gameObject
                ?.SetActive(achievementManager.Achievements.Any());
        }

        public void Dispose()
        {
            achievementManager.onAchievementAdded -= RefreshAchievementPanel;
            achievementManager.onAchievementRemoved -= RefreshAchievementPanel;
        }

        public IEnumerable<string> GetAchievementResources()
        {
            // Returns the activity's list only when a status exists and InActivity is true;
            // otherwise an empty sequence rather than null, so outside an activity nothing loads
            // and the menu is hidden.
            if (statusManager?.Status != null && statusManager.Status.InActivity)
            {
                return statusManager.Status.CurrentActivity.Achievements;
            }

            return Enumerable.Empty<string>();
        }
    }
}
