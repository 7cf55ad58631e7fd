/*
 * Lets the user draw freehand strokes on a touch area and shows them only through a mask. Each
 * drag creates a LineRenderer on the Draw layer under drawParent. Every other camera has that
 * layer removed from its culling mask, so strokes appear only through the dedicated camera, which
 * renders into a screen-sized texture shown by the mask material. Every LateUpdate that camera
 * copies the main camera's position and size, and UpdateViewport sets the texture's scale and
 * offset for the mask. The clear and undo buttons remove strokes, which are children of
 * drawParent.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
    public class DrawableArea : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;

        [Tooltip("The camera rendering drawed elements.")]
        [SerializeField]
        private Camera camera;

        [Tooltip("The mask where to display things in xray instead of normal view.")]
        [SerializeField]
        private Renderer maskRenderer;

        [Tooltip("The area to draw.")]
        [SerializeField]
        private Touchable area;

        [Tooltip("The clear screen button.")]
        [SerializeField]
        private Touchable buttonClear;

        [SerializeField]
        private Touchable buttonUndo;

        [Tooltip("The prefab to use to draw lines.")]
        [SerializeField]
        private LineRenderer linePrefab;

        [Tooltip("The GameObject containing every lines.")]
        [SerializeField]
        private GameObject drawParent;

        /// <summary>
        /// World positions of the stroke in progress; the whole list is copied to the current line
        /// on every drag step.
        /// </summary>
        private List<Vector3> points = new List<Vector3>();
        /// <summary>
        /// Line receiving the current stroke; null between strokes.
        /// </summary>
        private LineRenderer currentBrush = null;
        private bool writeEnabled = true;

        private RenderTexture renderTexture;

        private void Start()
        {
            foreach (var c in FindObjectsOfType<Camera>())
            {
                if (c != camera)
                {
                    // Clears only the Draw layer bit and keeps each camera's other layers.
                    c.cullingMask &= ~(1 << LayerMask.NameToLayer("Draw"));
                }
            }

            renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
            camera.targetTexture = renderTexture;
            maskRenderer.GetMat().mainTexture = renderTexture;

            area.m_DraggedStart += StartDraw;
            area.m_Dragged += Draw;
            area.m_DraggedEnd += EndDraw;

            buttonClear.m_TouchDown += HandleEraserButtonPressed;
            buttonUndo.m_TouchDown += HandleUndoButtonPressed;

            // Undo stays hidden until Draw adds a point to a stroke.
            buttonUndo.gameObject.SetActive(false);
        }

        private void HandleEraserButtonPressed()
        {
            drawParent.ClearAllChild();
            buttonUndo.gameObject.SetActive(false);
        }

        private void HandleUndoButtonPressed()
        {
            // A count of 1 means the stroke about to be removed is the last one, so the button is
            // hidden.
            if (drawParent.transform.childCount == 1)
            {
                buttonUndo.gameObject.SetActive(false);
            }

            if (drawParent.transform.childCount > 0)
            {
                // Removes the newest stroke, because strokes are appended as the last child.
                Destroy(drawParent.transform.GetChild(drawParent.transform.childCount - 1).gameObject);
            }
        }

        private void LateUpdate()
        {
            // Runs after every Update of the frame, so the drawing camera follows where the main
            // camera ended up before it renders manually.
            camera.transform.position = Camera.main.transform.position;
            camera.orthographicSize = Camera.main.orthographicSize;

            UpdateViewport();
            RenderTexture.active = renderTexture;
            camera.Render();
            RenderTexture.active = null;
        }

        private void UpdateViewport()
        {
            Vector2 worldMaskPosition = transform.position;

            var worldCameraSize = new Vector2();
            // Example: orthographic size 5 and aspect 16/9 give a visible area of about 17.78 by
            // 10 world units.
            worldCameraSize.y = Camera.main.orthographicSize * 2;
            worldCameraSize.x = worldCameraSize.y * Camera.main.aspect;

            // With a mask local scale of (2, 2) in that view, the scale becomes about (0.1125,
            // 0.2), the mask's share of the screen-sized texture.
            var uiTextureScale = (Vector2) maskRenderer.transform.localScale;
            uiTextureScale.x /= worldCameraSize.x;
            uiTextureScale.y /= worldCameraSize.y;

            var mainCameraBottomLeftWorldPosition = (Vector2) Camera.main.transform.position;
            mainCameraBottomLeftWorldPosition.x -= worldCameraSize.x * 0.5f;
            mainCameraBottomLeftWorldPosition.y -= worldCameraSize.y * 0.5f;

            // The offset is this object's position as a fraction of the view, measured from its
            // bottom-left corner; with the camera and this object both at the origin it is (0.5,
            // 0.5).
            var ratio = worldMaskPosition - mainCameraBottomLeftWorldPosition;
            ratio.x /= worldCameraSize.x;
            ratio.y /= worldCameraSize.y;


            maskRenderer.GetMat().mainTextureScale = uiTextureScale;
            maskRenderer.GetMat().mainTextureOffset = ratio;
        }


        private void StartDraw()
        {
            if (writeEnabled)
            {
                currentBrush = instantiator.InstantiatePrefabForComponent<LineRenderer>(linePrefab);
                currentBrush.transform.parent = drawParent.transform;
                currentBrush.transform.position = Vector3.zero;
                // Put on the Draw layer so only the drawing camera renders it.
                currentBrush.gameObject.layer = LayerMask.NameToLayer("Draw");
                points.Clear();
                points.Add(GetPosition());
            }
        }

        private void Draw()
        {
            if (writeEnabled)
            {
                // A drag can reach Draw without a live brush, for example after ClearScreen
                // dropped it mid-drag; a new stroke is started then.
                if (currentBrush == null)
                {
                    StartDraw();
                }

                points.Add(GetPosition());
                currentBrush.positionCount = points.Count;
                // All positions are resent each step, so the cost grows with stroke length.
                currentBrush.SetPositions(points.ToArray());
                buttonUndo.gameObject.SetActive(true);
            }
        }

        private void EndDraw()
        {
            // The finished line stays under drawParent; only the reference is dropped.
            currentBrush = null;
        }

        private Vector3 GetPosition()
        {
            var ret = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Replaces the depth from ScreenToWorldPoint with one half a unit toward negative z
            // from the area.
            ret.z = area.transform.position.z - 0.5f;
            return ret;
        }

        #region Accessors

        /// <summary>
        /// Unlike the clear button, this also resets the stroke state, but it leaves the undo
        /// button's visibility unchanged.
        /// </summary>
        public void ClearScreen()
        {
            drawParent.ClearAllChild();
            points.Clear();
            currentBrush = null;
        }

        /// <summary>
        /// Turns drawing and the area's component on or off together; turning off abandons the
        /// stroke in progress but keeps lines already drawn.
        /// </summary>
        public void SetArdoise(bool _value)
        {
            writeEnabled = _value;
            area.enabled = _value;

            if (!_value)
            {
                points.Clear();
                currentBrush = null;
            }
        }

        #endregion
    }
}
