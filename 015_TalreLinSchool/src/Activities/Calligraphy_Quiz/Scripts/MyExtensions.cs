/*
 * Adds Orthogonal, which turns a Vector2 a quarter turn counterclockwise: (1,0) becomes (0,1).
 */
using UnityEngine;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public static class MyExtensions
    {

        public static Vector2 Orthogonal(this Vector2 v)
        {
            return new Vector2(-v.y, v.x);
        }



    }


}
