/*
 * Lets the user draw freehand strokes on a UI Image by turning pointer events into LineRenderer
 * instances. A press, or the first drag inside the image's rect, starts a stroke from the prefab.
 * Each later drag inside the rect appends a point, and pointer up ends the stroke. Positions
 * outside the rect are skipped. Screen positions are tested in the rect's local space and placed
 * in world space through the target camera. Every created line is kept in a list so strokes can be
 * undone one by one or all cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.Slate
{
    [RequireComponent(typeof(Image))]
    public class Slate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [SerializeField]
        private LineRenderer linePrefab;

        [Header("Brush Settings")]
        [SerializeField]
        private Color brushColor = Color.black;

        [SerializeField]
        private float brushWidth = 0.4f;

        [SerializeField]
        private Transform brushRoot;

        [SerializeField]
        private Camera targetCamera;
        public Camera TargetCamera
        {
            // Falls back to Camera.main whenever no camera is assigned.
            get => targetCamera != null ? targetCamera : Camera.main;
            set => targetCamera = value;
        }

        public event Action<Vector2> onDrawBegin;
        public event Action<Vector2> onDraw;
        public event Action<Vector2> onDrawEnd;
        public event Action onReset;

        private readonly List<LineRenderer> lines = new List<LineRenderer>();
        private RectTransform rectTransform;
        private LineRenderer currentLine;

        private void Start()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            CreateNewLine(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 pos = eventData.position;

            // A drag that began outside the rect has no line yet, so the first drag position
            // inside the rect starts one. When the position is outside, no line is created, and
            // the InRect check below also fails.
            if (currentLine == null) {
                CreateNewLine(pos);
            }

            if (InRect(pos)) {
                currentLine.positionCount++;
                currentLine.SetPosition(currentLine.positionCount - 1, ToWorldPos(pos));
                onDraw?.Invoke(pos);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Clearing this makes the next press or drag start a new stroke; onDrawEnd fires even
            // if no stroke was begun.
            currentLine = null;
            onDrawEnd?.Invoke(eventData.position);
        }

        private void CreateNewLine(Vector2 pos)
        {
            if (!InRect(pos)) {
                return;
            }

            currentLine = Instantiate(linePrefab);
            currentLine.startColor = currentLine.endColor = brushColor;
            currentLine.startWidth = brushWidth;
            // The end is 90% of the start width, e.g. 0.4 tapers to 0.36.
            currentLine.endWidth = brushWidth * 0.9f;
            currentLine.transform.SetParent(brushRoot.transform, false);
            currentLine.positionCount = 1;
            currentLine.SetPosition(0, ToWorldPos(pos));
            lines.Add(currentLine);
            onDrawBegin?.Invoke(pos);
        }

        private bool InRect(Vector2 pos)
        {
            return rectTransform.rect.Contains(ToCanvasPos(pos));
        }

        private Vector2 ToCanvasPos(Vector2 pos)
        {
            // The rect is expressed in local coordinates, so the screen point is converted into
            // that space before Contains is checked.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pos, TargetCamera, out pos);
            return pos;
        }

        private Vector3 ToWorldPos(Vector2 pos)
        {
            // Unprojects at depth 10 in front of the camera, then forces z to -1 for every stroke
            // point.
            var worldPos = TargetCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 10.0f));
            return new Vector3(worldPos.x, worldPos.y, -1);
        }

        public void Reset()
        {
            currentLine = null;
            foreach (var line in lines) {
                Destroy(line.gameObject);
            }

            lines.Clear();
            onReset?.Invoke();
        }

        public void RemoveLastStroke()
        {
            // With one stroke or none left, Reset clears everything and raises onReset; otherwise
            // only the newest line is destroyed and no event fires.
            if (lines.Count <= 1) {
                Reset();
                return;
            }

            var lastLine = lines.Last();
            lines.Remove(lastLine);
            Destroy(lastLine.gameObject);
        }

        public void SetColor(Color color)
        {
            brushColor = color;
        }

        public void SetBrushWidth(float width)
        {
            brushWidth = width;
        }
    }
}
