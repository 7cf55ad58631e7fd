/*
 * Writes the description for a move exercise from the first sticker of the target state. It starts
 * with a localized start label and the start coordinate, then on a new line a localized move label
 * followed by each move action's localized name, and ends with a localized validate label.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
using System;
using System.Text;
using VALROVIA.Achievements;
using VALROVIA.GeometryBoard;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementGeometryBoardMoveData : AchievementComponent<GeometryBoardMoveDataState>, IInitializable
    {
        public void Initialize()
        {
            StringBuilder builder = new StringBuilder();

            // Only the first sticker's move data is described; any other stickers are not read.
            MoveData moveData = Target.stickerDatas[0].moveData;
            GeoCoordinate startCoord = moveData.startCoordinate;

            builder.Append(LegacyLocalizationManager.Get("Gym.Activity.GeometryBoard.MoveDataAchievement"));
            builder.AppendFormat(" ({0},{1})", GetXCoord(startCoord.x), GetYCoord(startCoord.y));
            builder.AppendLine();

            builder.Append(LegacyLocalizationManager.Get("Gym.Activity.GeometryBoard.MoveDataAchievement.Move"));
            foreach (var moveAction in moveData.moveActions)
            {
                // Keys are built from the lower-cased action name, so an action named Up would use
                // the key ending in MoveDataAchievement.up.
                string baseString = "Gym.Activity.GeometryBoard.MoveDataAchievement." + moveAction.ToString().ToLower();
                builder.AppendFormat(" {0},", LegacyLocalizationManager.Get(baseString));
            }
            builder.Length--; //removes the last comma
            builder.AppendFormat(" {0}", LegacyLocalizationManager.Get("Gym.Activity.GeometryBoard.MoveDataAchievement.Validate"));

            achievement.Description = builder.ToString();
        }

        /// <summary>
        /// Same coordinate rule as the board description: Pivot keeps numbers, while other modes
        /// show the column as a letter and the row one-based, so y=0 reads as 1.
        /// </summary>
        private string GetXCoord(int x)
        {
            if (Target.mapMode == MapMode.Pivot)
            {
                return x.ToString();
            }
            else
            {
                return GeometryBoardTools.IntToAlphabet(x, true);
            }
        }

        private string GetYCoord(int y)
        {
            if (Target.mapMode == MapMode.Pivot)
            {
                return y.ToString();
            }
            else
            {
                return (y + 1).ToString();
            }
        }

    }
}
