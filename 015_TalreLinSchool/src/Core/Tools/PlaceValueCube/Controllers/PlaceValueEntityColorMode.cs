/*
 * Lists the cube color modes: color, black-and-white, cube only and half mark only.
 */
namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public enum PlaceValueEntityColorMode
    {
        Color, BlackAndWhite, CubeOnly, HalfMarkOnly
    }
}
