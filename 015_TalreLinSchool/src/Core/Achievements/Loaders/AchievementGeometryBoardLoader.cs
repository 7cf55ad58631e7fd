/*
 * Turns achievement resource strings of the form GeometryBoard_Coordinate_Elastic_x,y[_x,y...] or
 * GeometryBoard_Coordinate_Sticker_x,y into Achievement assets. Each asset gets an
 * AchievementGeometryBoard component whose target is a GeometryBoardState with coordinate-only
 * checking. Supports is a cheap prefix test, and Load runs the full regex and builds the
 * achievement. Each captured pair goes through GetCurrentCoord, which also reports whether the
 * pair used numeric (Pivot) or letter (Center) notation. Elastic targets collect every pair plus
 * the angles and shape type computed from them, while sticker targets take exactly one pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Loaders
{
    using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
    using Components;
    using System.Text.RegularExpressions;
    using UnityEngine.Assertions;
    using VALROVIA;
    using VALROVIA.Achievements;
    using VALROVIA.Entities;
    using VALROVIA.GeometryBoard;

    public class AchievementGeometryBoardLoader : IAchievementLoader
    {

        /// <summary>
        /// Each repeated _x,y adds one capture to both the x and y groups, so their capture lists
        /// stay the same length and index-aligned. The match is case-insensitive and not anchored.
        /// </summary>
        const string pattern = @"geometryboard_coordinate_(?<objectType>(elastic|sticker))((_(?<x>-?[a-j\d]+),(?<y>-?\d+))+)";
        const string message = @"{0} is not correct, syntax: GeometryBoard_Coordinate_ObjectType_x,y[_x,y]";

        public bool Supports(string achievementResource)
        {
            // This is only a case-insensitive prefix test, so a string that passes here can still
            // fail the pattern in Load.
            return achievementResource.ToLower().StartsWith("geometryboard_coordinate");
        }

        public IAchievement Load(string achievementResource)
        {
            Achievement achievement = null;
            try
            {
                var match = Regex.Match(achievementResource, pattern, RegexOptions.IgnoreCase);

                if (match.Success == false)
                {
                    throw new ArgumentException(string.Format(message, achievementResource));
                }

                achievement = ScriptableObject.CreateInstance<Achievement>();
                var geometryBoardComponent = achievement.AddComponent<AchievementGeometryBoard>();
                var state = new GeometryBoardState();
                state.checkCoordinateOnly = true;

                achievement.ThumbnailType = AchievementThumbnailType.CUSTOM;
                achievement.name = achievementResource;
                switch (match.Groups["objectType"].Value.ToLower())
                {
                    case "elastic":
                        //Use elastic check the angle and shape 
                        var elasticData = new GeometryBoardData.ElasticData();
                        var coordinateList = new List<Vector2>();
                        var xMatchList = match.Groups["x"].Captures;
                        var yMatchList = match.Groups["y"].Captures;
                        //we don't need to check the last coordinate with the first one, the elastic will make the geometrical shape, which will automatically close
                        for (int i = 0; i < xMatchList.Count; i++)
                        {
                            var valueX = xMatchList[i].Value;
                            var valueY = yMatchList[i].Value;
                            // The out argument is overwritten on every pair. Any letter-based pair
                            // is rejected just below, so an accepted elastic always ends in Pivot
                            // mode.
                            var itemCoordinate = GetCurrentCoord(valueX, valueY, out state.data.mapMode);
                            if (state.data.mapMode == MapMode.Center)
                            {
                                // FormatException is not an ArgumentException, so this exception
                                // escapes the catch below unwrapped.
                                throw new FormatException(achievementResource + " is not correct \n elastic doesn't support alphabet coordinate!");
                            }
                            coordinateList.Add(new Vector2(itemCoordinate.x,itemCoordinate.y));
                            elasticData.CoordList.Add(itemCoordinate);
                        }
                        // Example: 0,0_3,0_0,4 gives the list (0,0),(3,0),(0,4), from which the
                        // detector derives the angles and the shape type.
                        elasticData.angles = GeometryShapeDetector.GetGeometryAngles(coordinateList);
                        elasticData.geometryType = GeometryShapeDetector.GetGeometryType(coordinateList);
                        state.data.elasticDatas.Add(elasticData);
                        break;
                    case "sticker":
                        // A second _x,y pair is refused, so Groups["x"].Value below is the sole
                        // capture.
                        if (match.Groups["x"].Captures.Count > 1)
                        {
                            throw new FormatException(achievementResource + " is not correct\n Sticker can only contain 1 coordinate");
                        }
                        var stickerData = new StickerData();
                        var strX = match.Groups["x"].Value;
                        var strY = match.Groups["y"].Value; 
                        var coord = GetCurrentCoord(strX, strY, out state.data.mapMode);
                        stickerData.coordinate = coord;
                        state.data.stickerDatas.Add(stickerData);
                        break;
                }
                geometryBoardComponent.Target = state;
            }
            catch (ArgumentException)
            {
                // Rethrows with the syntax message in place of the ArgumentException raised for a
                // failed match, or any other ArgumentException from the steps above. The original
                // exception is not kept as the inner exception.
                throw new ArgumentException(string.Format(message, achievementResource));
            }
            return achievement;
        }

        /// <summary>
        /// A numeric x gives Pivot mode, with both axes clamped to -10..10, so 15,-3 becomes
        /// (10,-3). Otherwise the first character of x is read as a column letter. Its char code
        /// modulo 32 is 1 for a or A through 10 for j, and minus one gives 0..9. y is shifted from
        /// one-based to zero-based, and both values are clamped to 0..9 in Center mode, so c,5
        /// becomes (2,4).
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
