using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Products;
using UnityEngine;

namespace TalreLin.School.Core.Activities.Sandbox
{
    public static class SandboxUtility
    {
        /// <summary>
        /// Returns the number of stars achieved
        /// </summary>
        /// <param name="achievements">Total achievements</param>
        /// <param name="achievementsAccomplished">Achievements accomplished (should be less than total achievements)</param>
        /// <param name="noAchievementStar">Set to true if a sandbox has 0 achievements and has a special condition to achieve star, false otherwise.  Ignored if <paramref name="achievements"/> is not equal to 0.</param>
        /// <param name="twoStarsProgressionThreshold">Between 0 and 1.  0 no work at all, 1 all work.  If the progression percentage is between 0 and X=<paramref name="twoStarsProgressionThreshold"/>, it will return 1.  If progression percentage is between X and 1, it will return 2.  If the progression percentage is 1, it will return 3.</param>
        /// <param name="threeStarsProgressionThreshold">Same rules as <paramref name="twoStarsProgressionThreshold"/>.  How close you need to be to full achievements in order to achieve 3 stars</param>
        /// <returns></returns>
        public static int GetStarsFromAchievements(int achievements, int achievementsAccomplished, bool noAchievementStar, float twoStarsProgressionThreshold, float threeStarsProgressionThreshold)
        {
            var stars = 0;

            // With no achievements there is nothing to divide; only the special condition can give
            // stars, either 3 or 0.
            if (achievements == 0)
            {
                if (noAchievementStar)
                {
                    stars = 3;
                }
            }
            else
            {
                // Clamp01 caps the progression at 1 if more are reported accomplished than exist.
                // With the default thresholds (0.75 and 1), 4 of 4 gives 3 stars, 3 of 4 gives 2,
                // and 1 of 4 gives 1.
                var achievementProgression = Mathf.Clamp01((float) achievementsAccomplished / achievements);
                
                // Thresholds are tested from highest to lowest. If the two-star threshold is not
                // below the three-star one, 2 is never returned.
                if (achievementProgression >= threeStarsProgressionThreshold)
                {
                    stars = 3;
                }
                else if (achievementProgression >= twoStarsProgressionThreshold)
                {
                    stars = 2;
                }
                else if (achievementProgression > 0)
                {
                    // The test is strict, so zero accomplished gives zero stars.
                    stars = 1;
                }
            }

            return stars;
        }
        
        #region Lab screen

        /// <summary>
        /// Each product line is a sandbox name followed by configs separated by spaces or tabs, and
        /// it yields one ActivityInfo per config. A name with no configs adds nothing. The result
        /// is empty when the product file is absent.
        /// </summary>
        public static IEnumerable<ActivityInfo> GetLabScreenSandboxActivityInfos(IProductResourceLoader resourceLoader)
        {
            var defaultSandboxes = resourceLoader
                .Load<TextAsset>("sandboxes")
                .text
                .Split(new[] {'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries)
                .ToList();
            
            var productDefinedTextAsset = resourceLoader.LoadProduct<TextAsset>("LD/LDSandboxesShownInListLabScreen", true);
            IEnumerable<List<string>> productDefinedSandBoxes = new List<List<string>>();
            var activityInfos = new List<ActivityInfo>();

            if (productDefinedTextAsset != null)
            {
                productDefinedSandBoxes = productDefinedTextAsset
                    .text
                    .Split(new[] {'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries)
                    .Where(line => !line.StartsWith("#"))
                    .Select(line => line.Split(new[] {' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries).ToList())
                    .ToList();
            }


            foreach (var line in productDefinedSandBoxes)
            {
                // A line made only of spaces or tabs splits into nothing and is skipped.
                if (!line.Any())
                {
                    continue;
                }

                var sandboxName = line[0];

                // "Counting a b" yields two entries: Counting with config a, and Counting with
                // config b.
                activityInfos.AddRange(line.Skip(1).Select(config => new ActivityInfo(
                    sandboxName, config, ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Disabled)));

                defaultSandboxes.Remove(sandboxName);
            }
            
            return activityInfos;
        }

        #endregion
        
    }

}
