/*
 * Extension that returns the world position of a point on a RectTransform's rectangle: a side
 * midpoint, a corner, the center, or a point given as fractions of the rectangle. The point is
 * moved outward from the center by the distance decal. The offset is divided by the object's local
 * scale before TransformPoint, so that scale does not stretch the distance.
 */
using UnityEngine;

namespace TalreLin.School.Hub.Customizable {
    
    public static class RectTransformExtension {
        
        /// <summary>
        /// Free uses the anchorPercentIfFree fractions; any other value not listed in the switch
        /// falls through to the same case.
        /// </summary>
        public enum AnchorPosition {
            Left,
            Right,
            Top,
            Bottom,
            TopLeft,
            BottomLeft,
            BottomRight,
            TopRight,
            Center,
            Free
        }

        /// <summary>
        /// Provide global position of an element from its canvas, including decal,
        /// rectTransfom's rectangle
        /// </summary>
        public static Vector2 GetPosition(this RectTransform rectTransform, AnchorPosition anchorPosition, float decal = 0, Vector2 anchorPercentIfFree = default) {
            Rect rect = rectTransform.rect;

            _ = rectTransform.GetComponentInParent<Canvas>().transform;
            Vector2 center = rect.center;
            Vector2 rectPosition;
            switch (anchorPosition) {
                case AnchorPosition.Left:
                    rectPosition = new Vector2(rect.x, rect.y + rect.height * 0.5f);
                    break;
                case AnchorPosition.Right:
                    rectPosition = new Vector2(rect.x + rect.width, rect.y + rect.height * 0.5f);
                    break;
                case AnchorPosition.Top:
                    rectPosition = new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height);
                    break;
                case AnchorPosition.Bottom:
                    rectPosition = new Vector2(rect.x + rect.width * 0.5f, rect.y);
                    break;
                case AnchorPosition.TopLeft:
                    rectPosition = new Vector2(rect.x, rect.y + rect.height);
                    break;
                case AnchorPosition.BottomLeft:
                    rectPosition = new Vector2(rect.x, rect.y);
                    break;
                case AnchorPosition.BottomRight:
                    rectPosition = new Vector2(rect.x + rect.width, rect.y);
                    break;
                case AnchorPosition.TopRight:
                    rectPosition = new Vector2(rect.x + rect.width, rect.y + rect.height);
                    break;
                case AnchorPosition.Center:
                    rectPosition = center;
                    break;
                default:
                case AnchorPosition.Free:
                    // Fractions of width and height from the bottom-left corner. With rect x -50,
                    // y -25, w 100, h 50 and fractions (0.5, 1), the point is (0, 25). The default
                    // fractions (0, 0) give the bottom-left corner.
                    rectPosition = new Vector2(rect.x + rect.width * anchorPercentIfFree.x, rect.y + rect.height * anchorPercentIfFree.y);
                    break;
            }

            // With the rect above, Right gives the point (50, 0); the direction from the center
            // (0, 0) is (1, 0). A decal of 10 gives (10, 0), and a local x scale of 2 gives (5,
            // 0). After TransformPoint that becomes 10 units again. For Center the difference is
            // zero, so no offset is added.
            Vector2 diffInLocalSpace = rectPosition - center;
            diffInLocalSpace = diffInLocalSpace.normalized * decal;
            diffInLocalSpace.x /= rectTransform.localScale.x;
            diffInLocalSpace.y /= rectTransform.localScale.y;
            // Converts the local point to world space, which applies the object's full transform.
            var position = rectTransform.TransformPoint(rectPosition + diffInLocalSpace);
            return position;
        }
    }
}
