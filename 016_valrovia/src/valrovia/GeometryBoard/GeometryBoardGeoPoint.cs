/*
 * A draggable marker that locks onto board points. While it is dragged, its trigger reports
 * overlaps. In center-map mode these animate center points; otherwise the marker joins a board
 * point's touched list and leaves it on exit. SetCurrentBoardPoint stores the chosen board point
 * and copies its coordinate and label. StartAutoAdjustCoordinate then makes Update pull the marker
 * onto that point each frame and raise onAdjustingCoordEvent each time, with the collider off
 * until time runs out. DestroyPoint pops, hides the marker and destroys it 0.3 s later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// ジオボードに置かれたポイント
    /// </summary>
    public class GeometryBoardGeoPoint : DraggableObject
    {
        [SerializeField] protected AudioClip soundSelect;
        [SerializeField] protected AudioClip soundDrop;
        [SerializeField] protected AudioClip soundPop;
        protected AudioSource myAudioSource;

        protected GeometryBoardMain main;

        public GeometryBoardPointBase CurrentBoardPoint { get; private set; }

        [SerializeField] protected Animator pointAnimator;
        [SerializeField] protected ParticleSystem fxExplose;

        [SerializeField] protected Text textCoordinate;

        protected bool isSelected = false;
        private bool isDragging = false;

        protected bool isDestroying = false;

        /// <summary>
        /// When the duration is 0, following has no time limit and stops only through
        /// StartAutoAdjustCoordinate(false).
        /// </summary>
        protected bool autoAdjustCoord = false;
        protected float autoAdjustCoordDuration = 0;
        protected float autoAdjustCoordTimer = 0;

        protected override void Awake()
        {
            base.Awake();

            main = FindObjectOfType<GeometryBoardMain>();
            myAudioSource = GetComponent<AudioSource>();

            // Coordinate labels stay active only on square boards.
            if (!(main.currentBoard is GeometryBoardSquare))
            {
                textCoordinate.gameObject.SetActive(false);
            }
        }

        public override void SetFingerId(int id)
        {
            base.SetFingerId(id);

            // A negative finger id plays the drop clip; any other id plays the select clip.
            myAudioSource.clip = fingerId < 0 ? soundDrop : soundSelect;
            myAudioSource.Play();
        }

        public virtual void SetShowGeoInfo()
        {
            var _showGeoInfo = main.showGeoInfo;
            // With info on, only a selected point fades its label in and unselected ones keep
            // their alpha. With info off, every label fades out.
            if (_showGeoInfo && !isSelected)
            {
                return;
            }

            Color c = textCoordinate.color;
            c.a = _showGeoInfo ? 1 : 0;
            textCoordinate.DOKill();
            textCoordinate.DOColor(c, 0.1f);
        }

        private void SetCoordinateText(string str)
        {
            this.textCoordinate.text = str;
        }

        public void SetCurrentBoardPoint(GeometryBoardPointBase point)
        {
            CurrentBoardPoint = point;

            // A center point takes its coordinate from its first board point but its label from
            // its own StrCoord.
            if (CurrentBoardPoint is GeometryBoardCenterPoint)
            {
                var centerPoint = CurrentBoardPoint as GeometryBoardCenterPoint;
                SetCoordinate(centerPoint.CurrentBoardPoint0.CurrentCoordinate);


                if (textCoordinate.gameObject.activeSelf)
                {
                    SetCoordinateText(centerPoint.StrCoord);
                }
            }
            else
            {
                var boardPoint = CurrentBoardPoint as GeometryBoardPoint;
                var coord = boardPoint.CurrentCoordinate;
                SetCoordinate(coord);

                if (textCoordinate.gameObject.activeSelf)
                {
                    SetCoordinateText(boardPoint.GetCoordText());
                }
            }
        }

        public virtual void SetDragging(bool b)
        {
            this.isDragging = b;
        }

        public virtual void SetSelected(bool b)
        {
            this.isSelected = b;
        }

        public void PointWave()
        {
            pointAnimator.SetTrigger("point_wave");
        }

        /// <summary>
        /// Repeat calls are ignored. The point becomes invisible and stops colliding at once, and
        /// it is destroyed after 0.3 s while the pop sound and burst play.
        /// </summary>
        public virtual void DestroyPoint()
        {
            if (isDestroying)
            {
                return;
            }

            isDestroying = true;

            fxExplose.Play();

            myAudioSource.Stop();
            myAudioSource.clip = soundPop;
            myAudioSource.Play();

            GetComponent<Collider2D>().enabled = false;
            foreach (var i in GetComponentsInChildren<Image>())
            {
                i.enabled = false;
            }
            textCoordinate.enabled = false;

            // Leaves the board point's touched list so that list does not keep a destroyed point.
            if (CurrentBoardPoint != null && CurrentBoardPoint is GeometryBoardPoint)
            {
                (CurrentBoardPoint as GeometryBoardPoint).RemoveTouchedPoint(this);
            }

            Destroy(gameObject, 0.3f);
        }
        /// <summary>
        /// Raised every frame while the point is following a board point.
        /// </summary>
        public event System.Action onAdjustingCoordEvent;

        private void Update()
        {
            if (isDestroying)
            {
                return;
            }

            AdjustToCurrentCoordinate();
        }

        protected virtual void AdjustToCurrentCoordinate()
        {
            if (!autoAdjustCoord)
            {
                return;
            }

            if (autoAdjustCoordDuration > 0)
            {
                autoAdjustCoordTimer += Time.deltaTime;
                if (autoAdjustCoordTimer > autoAdjustCoordDuration)
                {
                    // Time is up: the collider comes back and following stops.
                    myCol.enabled = true;
                    autoAdjustCoord = false;
                    return;
                }
            }

            if (CurrentBoardPoint != null)
            {
                OnAdjustCoordinate();

                var targetPos = CurrentBoardPoint.transform.position;
                // Only x and y move; the marker keeps its own depth.
                transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
            }
        }

        public virtual void StartAutoAdjustCoordinate(bool start, float duration = 0)
        {
            // The collider is off while following, so no overlaps are reported during the move.
            myCol.enabled = !start;
            this.autoAdjustCoord = start;
            this.autoAdjustCoordDuration = duration;
            this.autoAdjustCoordTimer = 0;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Overlaps count only during a drag.
            if (!isDragging)
            {
                return;
            }

            if (main.IsCenterMapMode())
            {
                if (collision.GetComponent<GeometryBoardCenterPoint>() != null)
                {
                    collision.GetComponent<GeometryBoardCenterPoint>().OnTouchAnimaiton(true);
                }
            }
            else if (collision.GetComponent<GeometryBoardPoint>() != null)
            {
                collision.GetComponent<GeometryBoardPoint>().AddTouchedPoint(this);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (!isDragging)
            {
                return;
            }

            if (main.IsCenterMapMode())
            {
                if (collision.GetComponent<GeometryBoardCenterPoint>() != null)
                {
                    collision.GetComponent<GeometryBoardCenterPoint>().OnTouchAnimaiton(false);
                }
            }
            else if (collision.GetComponent<GeometryBoardPoint>() != null)
            {
                collision.GetComponent<GeometryBoardPoint>().RemoveTouchedPoint(this);
            }
        }

        public void OnAdjustCoordinate()
        {
            onAdjustingCoordEvent?.Invoke();
        }
    }
}
