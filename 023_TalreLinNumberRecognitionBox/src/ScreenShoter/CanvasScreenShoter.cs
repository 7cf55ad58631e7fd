using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.ScreenShoter
{
    /// <summary>
    /// Captures the screen area of a canvas rectangle (this object's by default) into an opaque
    /// texture. The engine here renders nothing, so the capture draws what that area shows: the
    /// enabled Images under the rectangle, then the line strokes (LineRenderers) in front of them; as in Unity, a line of
    /// one point (a touch that did not move) shows nothing.
    /// </summary>
    public class CanvasScreenShoter : MonoBehaviour
    {
        [SerializeField] private RectTransform target;
        [SerializeField] private Camera targetCamera;

        public Camera TargetCamera
        {
            get => targetCamera != null ? targetCamera : Camera.main;
            set => targetCamera = value;
        }

        /// <summary>
        /// sizePercent scales the capture against screen pixels, e.g. 50 gives half resolution;
        /// apply uploads the pixels at once.
        /// </summary>
        public Texture2D TakeScreenShot(int sizePercent, bool apply)
        {
            var area = target != null ? target : (RectTransform)transform;
            var corners = new Vector3[4];
            area.GetWorldCorners(corners);
            var screenRect = ScreenRect(corners);

            var scale = sizePercent / 100f;
            var tex = new Texture2D(Mathf.Max(1, Mathf.RoundToInt(screenRect.width * scale)), Mathf.Max(1, Mathf.RoundToInt(screenRect.height * scale)), TextureFormat.RGB24, false);
            var background = TargetCamera != null ? TargetCamera.backgroundColor : Color.black;
            Fill(tex, screenRect, scale, p => true, background);

            foreach (var image in area.GetComponentsInChildren<Image>())
            {
                if (!image.enabled) continue;
                image.rectTransform.GetWorldCorners(corners);
                var imageRect = ScreenRect(corners);
                Fill(tex, screenRect, scale, imageRect.Contains, image.color);
            }

            foreach (var line in FindObjectsOfType<LineRenderer>())
            {
                if (!line.enabled || !line.gameObject.activeInHierarchy || line.positionCount < 2) continue;
                var points = new List<Vector2>();
                for (var i = 0; i < line.positionCount; i++)
                {
                    var p = line.GetPosition(i);
                    points.Add(ToScreen(line.useWorldSpace ? p : line.transform.TransformPoint(p)));
                }
                var widthWorld = (line.startWidth + line.endWidth) / 2f;
                var start = line.useWorldSpace ? line.GetPosition(0) : line.transform.TransformPoint(line.GetPosition(0));
                var halfWidth = Vector2.Distance(ToScreen(start), ToScreen(start + Vector3.right * widthWorld)) / 2f;
                Fill(tex, screenRect, scale, p => DistanceToLine(p, points) <= halfWidth, line.startColor);
            }

            if (apply) tex.Apply();
            return tex;
        }

        private Vector2 ToScreen(Vector3 world)
        {
            // Without a camera (overlay canvas) world units are screen pixels.
            return TargetCamera != null ? (Vector2)TargetCamera.WorldToScreenPoint(world) : (Vector2)world;
        }

        private Rect ScreenRect(Vector3[] worldCorners)
        {
            Vector2 min = ToScreen(worldCorners[0]), max = min;
            foreach (var corner in worldCorners)
            {
                var p = ToScreen(corner);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        private static void Fill(Texture2D tex, Rect screenRect, float scale, System.Func<Vector2, bool> covers, Color color)
        {
            // The capture is opaque, like a camera's frame read back.
            color.a = 1f;
            for (var y = 0; y < tex.height; y++)
                for (var x = 0; x < tex.width; x++)
                {
                    var screenPoint = new Vector2(screenRect.xMin + (x + 0.5f) / scale, screenRect.yMin + (y + 0.5f) / scale);
                    if (covers(screenPoint)) tex.SetPixel(x, y, color);
                }
        }

        private static float DistanceToLine(Vector2 p, List<Vector2> points)
        {
            var best = Vector2.Distance(p, points[0]);
            for (var i = 1; i < points.Count; i++)
            {
                var a = points[i - 1];
                var ab = points[i] - a;
                var t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                best = Mathf.Min(best, Vector2.Distance(p, a + ab * t));
            }
            return best;
        }
    }
}
