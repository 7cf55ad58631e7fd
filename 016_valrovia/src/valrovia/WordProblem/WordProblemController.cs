/*
 * Turns mouse or touch input into tile actions for the word problem. Pressing a spawner creates a
 * tile or bracket and starts dragging it, and pressing a draggable starts dragging that object.
 * Sweeping across a value tile while holding nothing can cut it in two. Update sends touch input
 * on Android and iOS and mouse input elsewhere into the same handlers. Those handlers share the
 * drag target, slice target, timer and sliced flag, and OnDragEnd clears all four on release.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    public class WordProblemController : MonoBehaviour
    {
        #region Variables

        private SoundMain soundMain;

        [SerializeField] private Transform tileSpawner;
        [SerializeField] private Transform bracketSpawner;

        [SerializeField] private SliceTrail sliceTrail;

        /// <summary>
        /// Seconds allowed between first touching a tile and crossing its height. A stroke that
        /// crosses later still sets isSliced but leaves the tile uncut.
        /// </summary>
        [SerializeField] private float maxSliceDelay = 1f;

        private Transform mainCanvas;
        private WorldProblemMain main;

        /// <summary>
        /// The object being moved by the pointer. While this is set, OnSlicing does nothing.
        /// </summary>
        private IDraggableObject dragginObj = null;

        private ValueTile sliceTargetTile;
        private Vector2 startSlicePos;

        /// <summary>
        /// sliceTimer grows each frame a slice target exists and no slice has happened. isSliced
        /// blocks further slices until release.
        /// </summary>
        private float sliceTimer;
        private bool isSliced;

        /// <summary>
        /// Non-null while a slice runs, so a second slice cannot start before the first finishes.
        /// </summary>
        private Coroutine sliceCoroutine;

        #endregion

        #region Unity functions

        // Start is called before the first frame update
        void Start()
        {
            mainCanvas = FindObjectOfType<WorldProblemUI>().transform;
            main = GetComponent<WorldProblemMain>();
            soundMain = GetComponent<SoundMain>();
        }

        // Update is called once per frame
        void Update()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    TouchController();
                    break;
                default:
                    MouseController();
                    break;
            }
        }
        #endregion

        #region Touch

        private void MouseController()
        {
            WorldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(WorldPoint, Vector2.zero, 0f);

            // Press and hold are checked separately, so on the press frame a new drag also gets
            // its first Move.
            if (Input.GetMouseButtonDown(0))
            {
                OnInputTouchCollider(hit.collider, 0, WorldPoint);
            }

            if (Input.GetMouseButton(0))
            {
                OnDraggingObject(0, WorldPoint);
                OnSlicing(hit.collider, WorldPoint);
            }

            if (Input.GetMouseButtonUp(0))
            {
                OnDragEnd();
            }
        }

        private void TouchController()
        {
            if (Input.touchCount < 1)
                return;

            // Each touch overwrites WorldPoint before its handlers run, so after the loop it holds
            // the last touch's point. Stationary touches also call OnSlicing, which keeps the
            // slice timer running.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                WorldPoint = Camera.main.ScreenToWorldPoint(touch.position);
                RaycastHit2D hit = Physics2D.Raycast(WorldPoint, Vector2.zero);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        OnInputTouchCollider(hit.collider, touch.fingerId, WorldPoint);
                        OnDraggingObject(touch.fingerId, WorldPoint);

                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        OnDraggingObject(touch.fingerId, WorldPoint);
                        OnSlicing(hit.collider, WorldPoint);
                        break;
                    case TouchPhase.Ended:
                        OnDragEnd();
                        break;
                }
            }
        }

        #endregion

        public Vector3 WorldPoint { get; private set; }

        /// <summary>
        /// Turns the trail on for every press. An empty spot closes all editors. A spawner creates
        /// a new tile at its position, keeping the tile's own z. Any other draggable starts moving
        /// and clicks; spawned tiles play SpawnFeedback instead.
        /// </summary>
        private void OnInputTouchCollider(Collider2D collider, int id, Vector2 pos)
        {
            sliceTrail.SetEmit(true);

            if (collider == null)
            {
                main.HideAllEditor();
            }
            else if (collider.transform == tileSpawner || collider.transform == bracketSpawner)
            {
                ValueTileBase newTile = null;

                if (collider.transform == tileSpawner)
                {
                    newTile = main.SpawnTile();
                    newTile.transform.position = new Vector3(tileSpawner.position.x,
                        tileSpawner.position.y, newTile.transform.position.z);
                }
                else
                {
                    newTile = main.SpawnBracket();
                    newTile.transform.position = new Vector3(bracketSpawner.position.x,
                        bracketSpawner.position.y, newTile.transform.position.z);
                }

                newTile.SpawnFeedback();
                dragginObj = newTile;

                dragginObj.StartMove(pos);
            }
            else if (collider.GetComponent<IDraggableObject>() != null)
            {
                dragginObj = collider.GetComponent<IDraggableObject>();
                dragginObj.StartMove(pos);

                soundMain.Click();
            }
        }

        private void OnDraggingObject(int id, Vector2 pos)
        {
            if (dragginObj == null)
                return;

            dragginObj.Move(pos);
        }

        /// <summary>
        /// The first ValueTile under the pointer becomes the target, and its entry point is stored
        /// in mainCanvas local space.
        /// </summary>
        private void OnSlicing(Collider2D collider, Vector2 pos)
        {
            if (dragginObj != null)
                return;

            sliceTrail.transform.position = pos;

            if (collider != null && collider.GetComponent<ValueTile>() != null)
            {
                sliceTrail.PlaySpark();

                if (sliceTargetTile == null)
                {
                    ValueTile overTile = collider.GetComponent<ValueTile>();

                    if (overTile != sliceTargetTile)
                    {
                        sliceTargetTile = overTile;

                        startSlicePos = (Vector2)mainCanvas.InverseTransformPoint(pos);
                    }
                }
            }
            else
            {
                sliceTrail.StopSpark();
            }

            if (sliceTargetTile != null && !isSliced)
            {
                Vector3 curPos = mainCanvas.InverseTransformPoint(pos);

                // A slice needs vertical travel greater than the tile's height. For example, with
                // SizeDelta.y 80 and start y 0, the pointer must pass y 80 or -80. The cut x is
                // the midpoint of the start and current x: 100 and 140 give 120.
                if (Mathf.Abs(curPos.y - startSlicePos.y) > sliceTargetTile.SizeDelta.y)
                {
                    isSliced = true;

                    if (sliceTimer < maxSliceDelay && sliceCoroutine == null)
                    {
                        sliceCoroutine = StartCoroutine(SliceCoroutine(startSlicePos.x + ((curPos.x - startSlicePos.x) / 2)));
                    }
                }

                sliceTimer += Time.deltaTime;
            }
        }

        /// <summary>
        /// Ends any gesture: the trail stops, the held object gets EndMove, and the slice state is
        /// reset so the next press starts fresh.
        /// </summary>
        private void OnDragEnd()
        {
            sliceTrail.SetEmit(false);
            sliceTrail.StopSpark();

            if (dragginObj != null)
                dragginObj.EndMove();

            dragginObj = null;
            sliceTargetTile = null;

            sliceTimer = 0;
            isSliced = false;
        }

        /// <summary>
        /// Splits the target tile at xPos. With LeftPoint.x 0 and RightPoint.x 200, xPos 120 gives
        /// widths 120 and 80, centred at 60 and 160. If either piece would be under 30 wide,
        /// nothing is cut.
        /// </summary>
        private System.Collections.IEnumerator SliceCoroutine(float xPos)
        {
            sliceTrail.Slice();
            // The target is copied to a local because OnDragEnd may clear sliceTargetTile during
            // the frame this coroutine waits.
            ValueTile targetTile = sliceTargetTile;

            float leftWidth = Mathf.Abs(xPos - targetTile.LeftPoint.x);
            float rightWidth = Mathf.Abs(targetTile.RightPoint.x - xPos);

            if (leftWidth < 30 || rightWidth < 30)
            {
                sliceCoroutine = null;
                yield break;
            }

            ValueTile tileL = main.SpawnTile();
            ValueTile tileR = main.SpawnTile();

            tileL.Resize(leftWidth, new Vector2(targetTile.LeftPoint.x + (leftWidth / 2), targetTile.AnchorPos.y));
            tileR.Resize(rightWidth, new Vector2(targetTile.RightPoint.x - (rightWidth / 2), targetTile.AnchorPos.y));

            tileL.SpawnFeedback();
            tileR.SpawnFeedback();

            ValueTile[] list = new ValueTile[2] { tileL, tileR };
            foreach (ValueTile vt in list)
            {
                vt.SetColor(targetTile.CurrentColor);
            }

            // Waits one frame after spawning and colouring the halves before regrouping them and
            // trashing the original.
            yield return null;

            if (targetTile.CurrentGroup != null)
            {
                targetTile.CurrentGroup.Slice(targetTile, list);
            }
            else
            {
                // A tile with no group gets a new group starting from tileL. The link targets
                // tileR's Right side, whose start point ApplySizes sets to tileR's left edge.
                ValueTileGroup newGroup = main.SpawnTileGroup();

                LinkTarget tempLink = new LinkTarget();
                tempLink.ApplySizes(tileR, LinkTileSide.Right);
                newGroup.Init(tileL, tempLink, false);
            }

            main.HideAllEditor();

            targetTile.Trash();

            sliceCoroutine = null;
        }
    }

    /// <summary>
    /// Short-lived UI bubble. It is parented without keeping world position, optionally recoloured,
    /// resized to a square only when size is above 0, and destroyed after 0.2 seconds.
    /// </summary>
    public class BubblePop : MonoBehaviour
    {
        public void Init(Transform parent, Color? color = null, float size = 0)
        {
            this.transform.SetParent(parent, false);

            if (color != null)
                GetComponent<UnityEngine.UI.Image>().color = (Color)color;

            if (size > 0)
                GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);

            Destroy(this.gameObject, 0.2f);
        }
    }
}
