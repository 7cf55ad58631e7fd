/*
 * Draws one cubic curve between two world points and places a text label above or below it. Awake
 * caches the label's original text size limits and the world Y values at the bottom and top of the
 * screen, and SetPositions relies on both. SetPositions lays out the four control transforms, asks
 * the BezierSpline to draw, and stores the curve's returned center. It then moves and aligns the
 * label, scales its maximum text size with the segment length, and raises onRefreshed. Reset
 * zeroes the control points, clears the curve and empties the label so a pooled instance shows
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.NumberLine
{
    public class NumberLineSpline : MonoBehaviour
    {
        [SerializeField]
        private Transform informationTransform;
        [SerializeField]
        private Text text;


        [SerializeField]
        private BezierSpline bezierSpline;

        [SerializeField]
        private Transform t1;
        [SerializeField]
        private Transform t2;
        [SerializeField]
        private Transform t3;
        [SerializeField]
        private Transform t4;

        private int textMaxSize;
        private int textMinSize;
        private float splineMinY;
        private float splineMaxY;

        public event System.Action<NumberLineSpline> onRefreshed;
        public Vector2 Center { get; private set; }

        private void Awake()
        {
            // These are cached before SetTextSizeMax starts overwriting resizeTextMaxSize, so
            // later clamps always use the inspector's original bounds rather than the last value
            // written.
            textMaxSize = text.resizeTextMaxSize;
            textMinSize = text.resizeTextMinSize;

            // World Y at screen bottom and top, measured once through Camera.main; SetPositions
            // clamps the start handle into this range.
            splineMinY = Camera.main.ScreenToWorldPoint(Vector2.zero).y;
            splineMaxY = Camera.main.ScreenToWorldPoint(new Vector2(0, Screen.height)).y;
        }

        public void SetPositions(Vector3 _p1, Vector3 _p2)
        {
            Vector3 p1ToP2 = _p2 - _p1;

            // Get or calculate start/end positions 
            Vector3 startPos = _p1;

            // we calculate a normal position to p1 to p2 vector
            float normalLength = Vector3.Magnitude(_p2 - _p1) * 0.33f;
            Vector3 startTan = startPos;
            // Direction of p1→p2 plus 90°, so the handle is pushed to the left of travel. For
            // p1=(0,0), p2=(3,0): normalLength is 0.99, angle is π/2, and startTan becomes about
            // (0, 0.99).
            float angle = Mathf.Atan2(p1ToP2.y, p1ToP2.x) + Mathf.PI / 2;
            startTan.x = startPos.x + (normalLength * Mathf.Cos(angle));
            startTan.y = startPos.y + (normalLength * Mathf.Sin(angle));
            startTan.y = Mathf.Clamp(startTan.y, splineMinY, splineMaxY);

            // Since cos(-angle) equals cos(angle), the end handle mirrors the start handle's x
            // offset and reuses its already clamped y. Both handles therefore sit at the same
            // height and the curve bows symmetrically.
            Vector3 endTan = new Vector3(_p2.x - normalLength * Mathf.Cos(-angle), startTan.y);
            Vector3 endPos = _p2;

            t1.position = startPos;
            t2.position = startTan;
            t3.position = endTan;
            t4.position = endPos;

             Center = RefreshSpline();

            // The label sits 1.5 world units off the curve's center: above it when p2 lies to the
            // right of p1, below it otherwise.
            Vector3 infoTransformPosition = new Vector3(Center.x, Center.y + 1.5f * (_p2.x > _p1.x ? 1 : -1));
            informationTransform.position = infoTransformPosition;

            // A label below world y 0 hangs down from its anchor; otherwise it grows upward.
            SetTextAlignement(infoTransformPosition.y < 0 ? TextAnchor.UpperCenter : TextAnchor.LowerCenter);
            // Example: a segment of length 3 gives normalLength 0.99, and 0.99 × 20 = 19.8 rounds
            // to 20. That value is then clamped to the cached bounds.
            SetTextSizeMax(Mathf.RoundToInt(normalLength * 20)); // The 20 coeficient is not mathematically determined. It is just to get a correct scalling while displaying splines.

            onRefreshed?.Invoke(this);
        }

        private void SetTextAlignement(TextAnchor _alignement)
        {
            text.alignment = _alignement;
        }

        private void SetTextSizeMax(int _size)
        {
            // The requested size is clamped to the min and max cached in Awake, so short or very
            // long segments cannot go outside the original text limits.
            if(text.resizeTextMaxSize != _size)
            {
                text.resizeTextMaxSize = Mathf.Clamp(_size, textMinSize, textMaxSize);
            }
        }
        public void DisplayInformation(string _info)
        {
            text.text = _info;
        }
        /// <summary>
        /// Unity also calls a method with this name in the editor when the component is reset.
        /// </summary>
        public void Reset()
        {
            t1.localPosition = Vector3.zero;
            t2.localPosition = Vector3.zero;
            t3.localPosition = Vector3.zero;
            t4.localPosition = Vector3.zero;

            bezierSpline.Clear();

            text.text = "";
        }

        public void SetColor(Color _col)
        {
            bezierSpline.SetColor(_col);
            text.color = _col;
        }

        public void SetTicknes(float _tickness)
        {
            bezierSpline.SetTickness(_tickness);
        }

        /// <summary>
        /// DrawCurve's Vector3 result becomes Center through Unity's implicit Vector3-to-Vector2
        /// conversion, which drops z.
        /// </summary>
        public Vector3 RefreshSpline() 
        {
            return bezierSpline.DrawCurve();
        }
    }
}
