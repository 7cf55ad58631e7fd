/*
 * Writes a shape-count description for the target state. It starts with a localized heading line,
 * then gives one entry per distinct shape type with its count, a multiplication sign and the
 * localized shape name. Entries are separated by a comma and a line break.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
using System.Collections.Generic;
using System.Text;
using VALROVIA.Achievements;
using VALROVIA.GeometryBoard;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementGeometryBoardShape : AchievementComponent<GeometryBoardShapeState>, IInitializable
    {
        [Inject]
        private LocaleManager localManager;

        public void Initialize()
        {
            StringBuilder builder = new StringBuilder(LegacyLocalizationManager.Get("Gym.Activity.GeometryBoard.ShapeAchievement"));
            builder.AppendLine();

            // Tallies duplicate types, so a list holding one type twice and another once gives two
            // entries with counts 2 and 1.
            Dictionary<GeometryTypes, int> shapeDictionary= new Dictionary<GeometryTypes, int>();
            
            foreach (var shape in Target.shapeTypeList)
            {
                if (shapeDictionary.ContainsKey(shape))
                {
                    shapeDictionary[shape] += 1;
                }
                else
                {
                    shapeDictionary.Add(shape, 1);
                }
            }

            int i = 0;

            foreach (var shape in shapeDictionary)
            {
                string locKey = "Gym.Activity.GeometryBoard.Shape." + shape.Key.ToString().ToLower();

                // Culture names that contain "no" once lower-cased get the dot operator ⋅; all
                // others get ×.
                string symbol = localManager.CurrentLocaleUI.CultureName.ToLower().Contains("no") ? "⋅" : "×";
                builder.AppendFormat("{0}{1} {2}", shape.Value, symbol, LegacyLocalizationManager.Get(locKey));

                // The counter keeps the separator off the last entry, so the description ends
                // without a comma.
                if (i < shapeDictionary.Count - 1)
                {
                    builder.Append(",");
                    builder.AppendLine();
                }

                i++;
            }

            achievement.Description = builder.ToString();

        }

    }
}
