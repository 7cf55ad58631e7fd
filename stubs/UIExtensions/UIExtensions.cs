// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the line and grid renderers, the flippable image modifier,
// the horizontal scroll snap and the radial layout. Written for this project from its callers (015 DrawPencil, DrawBoard,
// StickerView, AlgoBotSandbox, CardLine LevelViewer, Time_Sandbox). They keep what is set on them and draw nothing; the
// scroll snap keeps its pages (the children of its content) and the current page.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    /// <summary>A UI polyline through Points (local coordinates).</summary>
    public partial class UILineRenderer : MaskableGraphic
    {
        Vector2[] m_Points = new Vector2[0];
        public float LineThickness = 2f;

        public Vector2[] Points
        {
            get => m_Points;
            set { m_Points = value ?? new Vector2[0]; SetVerticesDirty(); }
        }
    }

    /// <summary>A UI grid of GridColumns x GridRows cells.</summary>
    public partial class UIGridRenderer : UILineRenderer
    {
        int m_GridColumns = 1, m_GridRows = 1;
        public int GridColumns { get => m_GridColumns; set { m_GridColumns = value; SetVerticesDirty(); } }
        public int GridRows { get => m_GridRows; set { m_GridRows = value; SetVerticesDirty(); } }
    }

    /// <summary>Mirrors the vertices of the Graphic on the same object.</summary>
    public partial class UIFlippable : MonoBehaviour
    {
        public bool horizontal;
        public bool vertical;
    }

    /// <summary>Pages (the children of the content) side by side, snapped one at a time.</summary>
    public partial class HorizontalScrollSnap : MonoBehaviour
    {
        public Transform Content;
        public int StartingScreen;
        public GameObject PrevButton;
        public GameObject NextButton;
        int m_CurrentPage = -1;

        Transform ContentRoot => Content != null ? Content : transform;

        /// <summary>The page shown: StartingScreen until the snap is moved.</summary>
        public int CurrentPage => m_CurrentPage >= 0 ? m_CurrentPage : StartingScreen;

        public void AddChild(GameObject page) => page.transform.SetParent(ContentRoot, false);

        /// <summary>Shows the page, clamped to the pages there are (pagination is the lerp flag: no motion here).</summary>
        public void GoToScreen(int screenIndex, bool pagination = false) =>
            m_CurrentPage = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, ContentRoot.childCount - 1));
    }

    /// <summary>Lays its children on a circle of radius fDistance from StartAngle (degrees).</summary>
    public partial class RadialLayout : MonoBehaviour
    {
        public float fDistance;
        public float MinAngle;
        public float MaxAngle;
        public float StartAngle;
    }
}
