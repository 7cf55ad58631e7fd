/*
 * Turns resources of the form GeometryBoard_Move_x,y_action[_action...] into Achievement assets
 * whose AchievementGeometryBoardMoveData component targets a GeometryBoardMoveDataState holding
 * one sticker. GetCurrentCoord converts the start pair into a GeoCoordinate and a map mode. Each
 * action word is then appended, in the order written, to that sticker's move list.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Loaders
{
    using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
    using Components;
    using System.Text.RegularExpressions;
    using VALROVIA;
    using VALROVIA.Achievements;
    using VALROVIA.Entities;
    using VALROVIA.GeometryBoard;

    public class AchievementGeometryBoardMoveDataLoader : IAchievementLoader
    {

        /// <summary>
        /// Only one start pair is allowed. Actions repeat, and each one adds a capture to the
        /// action group in string order.
        /// </summary>
        const string pattern = @"geometryboard_move_(?<x>-?[a-j\d]+),(?<y>-?\d+)((_(?<action>(left|top|right|down)))+)";
        const string message = @"{0} is not correct, syntax: GeometryBoard_Move_StartCoordinate_MoveAction";

        public bool Supports(string achievementResource)
        {
            return achievementResource.ToLower().StartsWith("geometryboard_move");
        }

        public IAchievement Load(string achievementResource)
        {
            Achievement achievement = null;
            try
            {
                var match = Regex.Match(achievementResource, pattern, RegexOptions.IgnoreCase);

                if (match.Success == false)
                {
                    throw new FormatException(string.Format(message, achievementResource));
                }

                achievement = ScriptableObject.CreateInstance<Achievement>();
                var geometryBoardMoveDataComponent = achievement.AddComponent<AchievementGeometryBoardMoveData>();
                var state = new GeometryBoardMoveDataState();

                achievement.ThumbnailType = AchievementThumbnailType.CUSTOM;
                achievement.name = achievementResource;

                var strX = match.Groups["x"].Value;
                var strY = match.Groups["y"].Value;
                // Writes the map mode straight into the state: a letter start column gives Center,
                // a numeric one gives Pivot.
                var coord = GetCurrentCoord(strX, strY, out state.mapMode);
                //fill the move data
                var stickerData = new StickerData();
                stickerData.moveData.startCoordinate = coord;
                
                foreach (Capture item in match.Groups["action"].Captures)
                {
                    // Parsed by name, ignoring case; for example, _right_right_top yields three
                    // actions in that order.
                    MoveData.MoveAction action = (MoveData.MoveAction)Enum.Parse(typeof(MoveData.MoveAction), item.Value, true);
                    stickerData.moveData.moveActions.Add(action);
                }

                state.stickerDatas.Add(stickerData);
                geometryBoardMoveDataComponent.Target = state;
            }
            catch
            {
                // Catches every exception, including the one thrown for a failed match, and
                // rethrows a FormatException carrying only the syntax message.
                throw new FormatException(string.Format(message, achievementResource));
            }
            return achievement;
        }

        /// <summary>
        /// A numeric x clamps both axes to -10..10 in Pivot mode. A letter x maps a..j to 0..9
        /// through its char code modulo 32 minus one, y becomes zero-based, and both are clamped to
        /// 0..9 in Center mode, so b,3 gives (1,2).
        /// </summary>
        GeoCoordinate GetCurrentCoord(string strX, string strY, out MapMode mapMode)
        {
            mapMode = MapMode.Pivot;
            int x = 0;
            int y = int.Parse(strY);
            if (int.TryParse(strX,out x))
            {
                return new GeoCoordinate(Mathf.Clamp(x,-10,10), Mathf.Clamp(y , -10, 10));
            }

            x = strX.ToCharArray()[0] % 32 - 1;
            y--;
            mapMode = MapMode.Center;
            return new GeoCoordinate(Mathf.Clamp(x, 0, 9), Mathf.Clamp(y, 0, 9));
        }
    }
}
