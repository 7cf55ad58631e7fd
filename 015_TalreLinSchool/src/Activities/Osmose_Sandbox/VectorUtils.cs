/*
 * Normalizes both vectors and returns half their difference; for (2,0,0) and (0,3,0) that is
 * (0.5,-0.5,0).
 */
using UnityEngine;

namespace TalreLin.School.Activities.Osmose_Sandbox
{
    public class VectorUtils
    {
        public Vector3 BisecDirection(Vector3 a, Vector3 b)
        {
            a = a.normalized;
            b = b.normalized;
            return (a - b) * .5f;
        }
    }
}
