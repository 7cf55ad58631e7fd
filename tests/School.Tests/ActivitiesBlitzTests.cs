/*
 * Installs the two geometry board achievement loaders through AchievementLoaderInstaller with a
 * list of their types, resolves every IAchievementLoader, and loads achievements by resource name
 * through whichever loader supports that name. Peg coordinates, cell coordinates, an unparsable
 * elastic name and a shape list are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Achievements.Loaders;
using VALROVIA.Achievements;
using VALROVIA.GeometryBoard;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>015 Core achievement loaders that came in with the Blitz activities.</summary>
    public class ActivitiesBlitzTests : EngineTest
    {
        [Fact]
        public void GeometryBoardAchievementsAreLoadedByTheInstalledLoaders()
        {
            // As 015 AppInstaller installs the achievement loaders.
            var container = new DiContainer();
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(container,
                new List<Type> { typeof(AchievementGeometryBoardLoader), typeof(AchievementGeometryBoardShapeLoader) });
            var loaders = container.ResolveAll<IAchievementLoader>();
            // Single fails the test when no loader, or more than one, supports a name.
            Achievement Load(string resource) => (Achievement)loaders.Single(l => l.Supports(resource)).Load(resource);

            // Numbers are peg coordinates (clamped to -10..10), letters are cells of the centre grid.
            var pegs = Load("geometryboard_coordinate_sticker_3,-12").GetComponent<AchievementGeometryBoard>().Target.data;
            Assert.Equal(MapMode.Pivot, pegs.mapMode);
            // The y value -12 is clamped to -10, while 3 is within range and stays.
            Assert.Equal((3, -10), (pegs.stickerDatas[0].coordinate.x, pegs.stickerDatas[0].coordinate.y));
            var cells = Load("geometryboard_coordinate_sticker_c,5").GetComponent<AchievementGeometryBoard>().Target.data;
            Assert.Equal(MapMode.Center, cells.mapMode);
            // With both counted from zero, the letter c gives 2 and the number 5 gives 4.
            Assert.Equal((2, 4), (cells.stickerDatas[0].coordinate.x, cells.stickerDatas[0].coordinate.y));
            // An elastic name with letter coordinates is rejected with FormatException.
            Assert.Throws<FormatException>(() => Load("geometryboard_coordinate_elastic_a,1_b,2_c,1"));

            var shapes = Load("geometryboard_shape_quadrilateral,2_square,1").GetComponent<AchievementGeometryBoardShape>().Target;
            // Each shape name is repeated by its count: two general quadrilaterals, then one
            // square.
            Assert.Equal(new[] { GeometryTypes.QuadrilateralNoRectangle, GeometryTypes.QuadrilateralNoRectangle, GeometryTypes.Square }, shapes.shapeTypeList);
        }
    }
}
