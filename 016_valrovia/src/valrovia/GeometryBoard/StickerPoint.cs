/*
 * A board point drawn as a coloured sticker image whose size follows the board grid. Init must run
 * first: it records the default size used when grid spacing is not positive, and it fits the image
 * and collider to one grid cell. Dragging shrinks the sticker, and selection fades in a border and
 * the coordinate label. On square boards, auto-adjusting resizes it each frame to the distance
 * between two reference board points.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// ジオボードスタッカー
    /// </summary>
    public class StickerPoint : GeometryBoardGeoPoint
    {
        private Vector2 defaultSize;

        [SerializeField] private Image sticker;

        [SerializeField] private CanvasGroup selectedBorder;

        private RectTransform scalePoint0;
        private RectTransform scalePoint1;

        public void Init(Color color, Sprite sprite = null)
        {
            this.selectedBorder.alpha = 0;
            this.selectedBorder.transform.localScale = Vector2.zero;

            // SetDragging falls back to this size when the board has no positive grid spacing.
            this.defaultSize = rectTransform.sizeDelta;

            this.sticker.color = color;

            var particleMain = fxExplose.main;
            particleMain.startColor = color;

            if (sprite != null)
            {
                sticker.sprite = sprite;
                sticker.preserveAspect = true;
                // The burst particles use the sticker's own image.
                fxExplose.GetComponent<ParticleSystemRenderer>().material.SetTexture("_MainTex", sprite.texture);
            }

            if (main.currentBoard.gridSpace > 0)
            {
                var targetSize = new Vector2(main.currentBoard.gridSpace, main.currentBoard.gridSpace);
                ((BoxCollider2D)myCol).size = targetSize;
                rectTransform.sizeDelta = targetSize;
            }
        }

        public override void SetDragging(bool b)
        {
            base.SetDragging(b);

            var targetSize = this.defaultSize;

            if (main.currentBoard.gridSpace > 0)
            {
                var cellSize = new Vector2(main.currentBoard.gridSpace, main.currentBoard.gridSpace);
                // While dragged the sticker is 60% of a cell: with a grid spacing of 50 it shrinks
                // to 30×30, and it returns to 50×50 when dropped.
                targetSize = b ? cellSize - cellSize / 2.5f : cellSize;
            }

            ((BoxCollider2D)myCol).size = targetSize;
            // The collider takes the new size at once; only the image springs to it over 0.6 s.
            DOTween.To(() => rectTransform.sizeDelta,
                x => rectTransform.sizeDelta = x,
                targetSize, 0.6f)
                .SetEase(Ease.OutElastic);
        }

        public override void SetSelected(bool b)
        {
            base.SetSelected(b);

            float duration = 0.3f;
            DOTween.To(() => selectedBorder.alpha,
                x => selectedBorder.alpha = x,
                b ? 1 : 0, duration)
                .SetEase(Ease.OutCirc);
            // The border shrinks from 1.4× to full size as it fades in, and grows back out when
            // deselected.
            selectedBorder.transform.DOScale(b ? Vector3.one : new Vector3(1.4f, 1.4f), duration)
                .SetEase(Ease.OutCirc);

            // Selection shows or hides the label only while geo info is on.
            if (!main.showGeoInfo)
            {
                return;
            }

            Color c = textCoordinate.color;
            c.a = b ? 1 : 0;
            textCoordinate.DOColor(c, 0.1f);
        }

        public override void StartAutoAdjustCoordinate(bool start, float duration = 0)
        {
            base.StartAutoAdjustCoordinate(start, duration);

            if (!(main.currentBoard is GeometryBoardSquare))
            {
                return;
            }

            // These two points set the sticker's size. For a center point they are its two board
            // points; otherwise they are its board point and the one
            // GetClosestBoardPointByAnchoredPos returns for it.
            if (CurrentBoardPoint is GeometryBoardCenterPoint)
            {
                GeometryBoardCenterPoint centerPoint = (GeometryBoardCenterPoint)CurrentBoardPoint;
                scalePoint0 = centerPoint.CurrentBoardPoint0.RectTransform;
                scalePoint1 = centerPoint.CurrentBoardPoint1.RectTransform;
            }
            else
            {
                scalePoint0 = CurrentBoardPoint.RectTransform;
                scalePoint1 = main.currentBoard.GetClosestBoardPointByAnchoredPos(scalePoint0.anchoredPosition, false, true).RectTransform;
            }
        }

        protected override void AdjustToCurrentCoordinate()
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
                    // On timeout the collider comes back sized to the image's current size.
                    myCol.enabled = true;
                    ((BoxCollider2D)myCol).size = rectTransform.sizeDelta;
                    autoAdjustCoord = false;
                    return;
                }
            }

            if (CurrentBoardPoint != null)
            {
                OnAdjustCoordinate();

                var targetPos = CurrentBoardPoint.transform.position;
                transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);

                // Resizing happens only on square boards, and only once both reference points are
                // set.
                if (!(main.currentBoard is GeometryBoardSquare) || scalePoint0 == null || scalePoint1 == null)
                {
                    return;
                }

                // The sticker becomes a square as wide as the reference points are apart: points
                // 40 units apart give 40×40.
                var dist = Vector2.Distance(scalePoint0.anchoredPosition, scalePoint1.anchoredPosition);
                var finalSize = new Vector2(dist, dist);
                rectTransform.sizeDelta = finalSize;
            }
        }

        /// <summary>
        /// Copies the colour, image and current coordinate into a new StickerData.
        /// </summary>
        public StickerData GetData()
        {
            var newData = new StickerData();
            newData.color = sticker.color;
            newData.sprite = sticker.sprite;
            newData.coordinate = CurrentCoordinate;

            return newData;
        }
    }
}
