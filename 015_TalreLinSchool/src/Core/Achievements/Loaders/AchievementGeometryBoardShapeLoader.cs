using System;
using System.Linq;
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

    /// <summary>
    /// Builds a shape goal from pairs like geometryboard_shape_square,2_triangle,1.
    /// </summary>
    public class AchievementGeometryBoardShapeLoader : IAchievementLoader
    {

        /// <summary>
        /// Longer names precede their prefixes (triangleequilateral before triangle,
        /// quadrilateralnorectangle before quadrilateral) so alternation picks the full word.
        /// </summary>
        const string pattern = @"geometryboard_shape(((_(?<shape>(trianglerightangle|triangleacute|triangleobtuse|triangleisosceles|triangleequilateral|triangle|square|rectangle|quadrilateralnorectangle|quadrilateral|pentagon|hexagon)))(,(?<count>\d+)))+)";
        const string message = @"{0} is not correct, syntax: GeometryBoard_Shape_ShapeType,Count";

        public bool Supports(string achievementResource)
        {
            return achievementResource.ToLower().StartsWith("geometryboard_shape");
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
                var geometryBoardComponent = achievement.AddComponent<AchievementGeometryBoardShape>();
                var state = new GeometryBoardShapeState();

                achievement.ThumbnailType = AchievementThumbnailType.CUSTOM;
                achievement.name = achievementResource;
                var shapeCaptures = match.Groups["shape"].Captures;
                var shapeCountCaptures = match.Groups["count"].Captures;
                for (int i = 0; i < shapeCaptures.Count; i++)
                {
                    //parse the shape type string (a custom parse must be added if any difference)
                    var shapeType = (GeometryTypes)Enum.Parse(typeof(GeometryTypes), shapeCaptures[i].Value, true);
                    //quadrilateral maps to QuadrilateralNoRectangle : unlike square or rectangle, quadrilateral doesn't have a geometry type corresponding in their name
                    if (shapeType == GeometryTypes.Quadrilateral)
                    {
                        // The plain word quadrilateral means one that is neither a square nor a rectangle.
                        shapeType = GeometryTypes.QuadrilateralNoRectangle;
                    }
                    //fill the mission target with shape + count
                    var parsedShapeCount = int.Parse(shapeCountCaptures[i].Value);
                    // A count of zero is raised to 1; the upper bound is the value itself, so
                    // larger counts stay unchanged.
                    var shapeCount = Mathf.Clamp(parsedShapeCount, 1, parsedShapeCount);
                    //pad the target list with the given shape
                    state.shapeTypeList.AddRange(Enumerable.Repeat(shapeType, shapeCount));
                }
                geometryBoardComponent.Target = state;
            }
            catch (ArgumentException)
            {
                // Only argument errors are converted; an overflowing count throws
                // OverflowException from int.Parse and passes through.
                throw new FormatException(string.Format(message, achievementResource));
            }
            return achievement;
        }
    }
}
