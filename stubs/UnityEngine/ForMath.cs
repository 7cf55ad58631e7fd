// Stand-in for UnityEngine (Unity's engine API): members that 005 VALROVIA.Core.Math calls and the stand-in engine
// did not have. Written for this project from its callers.
namespace UnityEngine
{
    public partial struct Vector2
    {
        // OBB2D.cs: the instance form of Vector2.sqrMagnitude.
        public float SqrMagnitude() => x * x + y * y;
    }
}
