/*
 * Pipe button bound to the PlaceValueCube spawner controller, adding no behaviour.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    public class PlaceValueCubePipeButton : PipeButton<PlaceValueCube.Entity.PlaceValueCube>
    {
    }
}
