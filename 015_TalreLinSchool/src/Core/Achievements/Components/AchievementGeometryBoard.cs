/*
 * Builds the achievement's description from the target board state when initialized. It writes one
 * line per elastic listing its coordinates, then one line per sticker with its single coordinate.
 * Each line starts with a localized label and ends without its trailing comma, and the final line
 * break is trimmed.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
using System.Text;
using VALROVIA.Achievements;
using VALROVIA.GeometryBoard;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementGeometryBoard : AchievementComponent<GeometryBoardState>, IInitializable
    {
        public void Initialize()
        {
            StringBuilder builder = new StringBuilder();

            foreach (var elasticData in Target.data.elasticDatas)
            {
                builder.Append(LegacyLocalizationManager.Get("Gym.Activity.GeometryBoard.CoordinateAchievement.Elastic"));
                foreach(var coord in elasticData.CoordList)
                {
                    // Elastic coordinates are written as raw numbers, without the per-mode
                    // conversion applied to sticker coordinates below.
                    builder.AppendFormat(" ({0},{1}),", coord.x, coord.y);
                }
                // Drops the comma after the last coordinate, so a line reads like "label (1,2),
                // (3,4)".
                builder.Length--;
                builder.AppendLine();
            }

            foreach (var stickerData in Target.data.stickerDatas)
            {
                builder.Append(LegacyLocalizationManager.Get("Gym.Activity.GeometryBoard.CoordinateAchievement.Sticker"));
                builder.AppendFormat(" ({0},{1}),",
                    GetXCoord(stickerData.coordinate.x),
                    GetYCoord(stickerData.coordinate.y));
                builder.Length--;
                builder.AppendLine();
            }

            builder.Length--; //removes the last line change
            achievement.Description = builder.ToString();

        }

        /// <summary>
        /// Used only for sticker coordinates. Pivot mode prints the column as a number; any other
        /// map mode converts it with IntToAlphabet.
        /// </summary>
        private string GetXCoord(int x)
        {
            if (Target.data.mapMode == MapMode.Pivot)
            {
                return x.ToString();
            }
            else
            {
                // In Center mode the column is shown as a letter.
                return GeometryBoardTools.IntToAlphabet(x, true);
            }
        }

        private string GetYCoord(int y)
        {
            if (Target.data.mapMode == MapMode.Pivot)
            {
                return y.ToString();
            }
            else
            {
                // In Center mode rows are shown one-based, e.g. y=0 reads as 1.
                return (y+1).ToString();
            }
        }
    }
}
