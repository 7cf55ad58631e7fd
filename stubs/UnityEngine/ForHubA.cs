// Additions to the stand-in engine for 015's hub (menus, digipad, screen lists), written for this project from their
// callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator
    {
        /// <summary>The state machine behaviours of the animator's controller (the stand-in has no controller asset:
        /// a prefab or scene lists them here).</summary>
        [SerializeField] List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();

        /// <summary>The first behaviour of type T, or null when the controller has none.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour => m_Behaviours.Find(b => b is T) as T;

        /// <summary>Back to the default state: every parameter returns to its default value.</summary>
        public void Rebind() => m_Parameters.Clear();
    }

    public sealed partial class RectTransformUtility
    {
        /// <summary>The point of the rectangle's plane under the screen point; with no camera (overlay canvas) screen
        /// pixels are world units.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            var ray = cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            var along = Vector3.Dot(plane.normal, ray.direction);
            var enter = along == 0 ? 0 : -plane.GetDistanceToPoint(ray.origin) / along;
            worldPoint = ray.origin + ray.direction * enter;
            return along != 0;
        }
    }
}

namespace UnityEngine.UI
{
    public partial class LayoutElement
    {
        public float preferredWidth { get; set; } = -1f;
        public float minWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    /// <summary>The stand-in lays nothing out: a layout pass has nothing to do.</summary>
    public abstract partial class LayoutGroup
    {
        public virtual void SetLayoutVertical() { }
    }

    /// <summary>Keeps its fit modes; the stand-in lays nothing out.</summary>
    public partial class ContentSizeFitter : UnityEngine.EventSystems.UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static partial class LayoutUtility
    {
        /// <summary>The largest preferred height of the rect's layout elements: a LayoutElement's setting, a Text's
        /// lines (stand-in metrics: fontSize high, lines only at line breaks); 0 when none.</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0;
            var element = rect.GetComponent<LayoutElement>();
            if (element != null) height = Mathf.Max(height, element.preferredHeight);
            var text = rect.GetComponent<Text>();
            if (text != null) height = Mathf.Max(height, text.text.Split('\n').Length * text.fontSize);
            return height;
        }
    }
}
