/*
 * Draws an axis-aligned rectangle outline at z = 0 with four Gizmos lines in the given color,
 * where extents are half sizes: center (0,0) with extents (2,1) gives corners (-2,1), (2,1),
 * (2,-1) and (-2,-1).
 */
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public static class GizmoUtility
    {
        public static void DrawBox(Vector2 center, Vector2 extents, Color color)
        {
            float x = center.x;
            float y = center.y;
            float yUp = y + extents.y;
            float yDown = y - extents.y;
            float xLeft = x - extents.x;
            float xRight = x + extents.x;

            //Draw horizontal lines
            Gizmos.color = color;
            Gizmos.DrawLine(new Vector3(xLeft, yUp), new Vector3(xRight, yUp));
            Gizmos.DrawLine(new Vector3(xLeft, yDown), new Vector3(xRight, yDown));

            //Draw vertical lines
            Gizmos.DrawLine(new Vector3(xLeft, yUp), new Vector3(xLeft, yDown));
            Gizmos.DrawLine(new Vector3(xRight, yUp), new Vector3(xRight, yDown));

        }
    }
}
