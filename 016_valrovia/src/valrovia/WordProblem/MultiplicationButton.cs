/*
 * Drag handle attached to a value tile. In Multiple mode it sets the tile's multiplicator, in
 * Divide mode its fraction, from the handle's horizontal position. Init parents the handle to the
 * tile, places it at the tile's width or fraction point, and subscribes to the tile's resize
 * event; Disable undoes this and returns it to the parent it had at Awake. During a drag,
 * StartMove records the pointer offset, Move slides the handle on x within limits and passes its
 * anchored x to SetMultiplicatorByButton, and EndMove snaps it back through AdjustePos. Show and
 * Hide scale the handle in or out and switch its collider on or off.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(Image))]
    public class MultiplicationButton : MonoBehaviour, IDraggableObject
    {


        Transform defaultParent;

        public event Action<MultiplicationButton> onStartDragAction;
        public event Action<MultiplicationButton> onEndDragAction;

        bool isActived = true;

        ValueTile targetTile;

        RectTransform rectTransform;

        [SerializeField]
        OperationMode operationType = default(OperationMode);

        /// <summary>
        /// Pointer position minus handle world position at drag start, so the handle keeps its
        /// offset instead of jumping under the pointer.
        /// </summary>
        protected Vector2 moveOffset;
        bool isMoving;
        bool isShowing;
        Tween scaleTween;

        Collider2D col;
        Image img;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // Starts at zero scale; Show is what scales it up.
            transform.localScale = Vector3.zero;
            defaultParent = transform.parent;

            col = GetComponent<Collider2D>();

            img = GetComponent<Image>();

        }


        public void Init(ValueTile tile, bool show)
        {
            targetTile = tile;
            transform.SetParent(tile.transform);
            // The tile's resize event re-snaps the handle through AdjustePos; Disable removes this
            // subscription.
            targetTile.onResizeAction += AdjustePos;

            // set position
            if (operationType == OperationMode.Multiple)

                rectTransform.anchoredPosition = new Vector2(targetTile.SizeDelta.x, targetTile.SizeDelta.y);
            else
                rectTransform.anchoredPosition = new Vector2(tile.FractionSize, targetTile.SizeDelta.y);


            if (show)
                Show();
        }

        public void Disable()
        {
            if (targetTile != null)
                targetTile.onResizeAction -= AdjustePos;
            targetTile = null;
            transform.SetParent(defaultParent);
            Hide();
        }

        void Update()
        {
            // Only Multiple handles poll the tile, and only while bound to a tile and shown.
            if (operationType != OperationMode.Multiple || targetTile == null || !isShowing) return;

            bool canMulti = targetTile.CanMultiply;
            // The collider state doubles as the last seen CanMultiply, so the fade tween is
            // started only when that value changes; blocked handles fade to alpha 0.3 and lose
            // their collider.
            if (col.enabled == canMulti) return;

            float alpha = canMulti ? 1 : 0.3f;
            img.DOColor(new Color(img.color.r, img.color.g, img.color.b, alpha), 0.1f);
            col.enabled = canMulti;
        }

        public void Show()
        {

            // Needs Init first, since targetTile must be set; a repeated Show is ignored.
            if (targetTile == null || isShowing)
                return;

            isShowing = true;
            col.enabled = true;
            // Kills any fade started by Update and restores full alpha, so a handle hidden while
            // faded comes back opaque.
            img.DOKill();
            img.color = new Color(img.color.r, img.color.g, img.color.b, 1f);
            // Kills a running scale tween so a quick Hide after Show, or Show after Hide, replaces
            // it instead of competing.
            if (scaleTween.IsActive())
                scaleTween.Kill();
            scaleTween = transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce);
        }

        public void Hide()
        {

            if (!isShowing)
                return;

            isShowing = false;
            col.enabled = false;
            if (scaleTween.IsActive())
                scaleTween.Kill();
            scaleTween = transform.DOScale(Vector3.zero, 0.1f);
        }

        public void StartMove(Vector2 pos)
        {
            moveOffset = pos - new Vector2(transform.position.x, transform.position.y);
            isMoving = true;
            if (onStartDragAction != null)
                onStartDragAction(this);
        }

        public void Move(Vector2 pos)
        {
            if (targetTile == null)
                return;


            Vector2 movePos = pos - moveOffset;

            // lock when size overs threshold
            if (operationType == OperationMode.Multiple)
            {
                // Multiple mode: moving left at or below width divided by multiplicator pins the
                // handle back at the tile width and skips the update. With width 300 and
                // multiplicator 3, the limit is x ≤ 100.
                if (movePos.x < transform.position.x && rectTransform.anchoredPosition.x <= targetTile.SizeDelta.x / targetTile.ModelVar.Multiplicator)
                {
                    rectTransform.anchoredPosition = new Vector2(targetTile.SizeDelta.x, rectTransform.anchoredPosition.y);
                    return;
                }
            }
            else
            {
                // Divide mode keeps the handle between 25 and the tile width. Moving past either
                // end pins it there, and the tile is not updated that frame.
                if (movePos.x > transform.position.x && rectTransform.anchoredPosition.x >= targetTile.SizeDelta.x)
                {
                    rectTransform.anchoredPosition = new Vector2(targetTile.SizeDelta.x, rectTransform.anchoredPosition.y);
                    return;
                }
                else if (movePos.x < transform.position.x && rectTransform.anchoredPosition.x <= 25f)
                {
                    rectTransform.anchoredPosition = new Vector2(25f, rectTransform.anchoredPosition.y);
                    return;
                }
            }

            // Only x follows the pointer, so the handle stays on its row.
            transform.position = new Vector3(movePos.x, transform.position.y, transform.position.z);
            // The anchored x already reflects the position just set, so the tile gets the handle's
            // new local offset.
            targetTile.SetMultiplicatorByButton(operationType, rectTransform.anchoredPosition.x);
        }


        public void EndMove()
        {
            isMoving = false;
            // isMoving is cleared first because AdjustePos does nothing while it is set.
            AdjustePos();
            if (onEndDragAction != null)
                onEndDragAction(this);
        }

        public void AdjustePos()
        {
            // Skipped during a drag so resize callbacks do not move the handle out from under the
            // pointer.
            if (isMoving || targetTile == null)
                return;

            switch (operationType)
            {
                // Divide snaps to the tile's FractionSize and Multiple to the tile width, both
                // over 0.1 seconds.
                case OperationMode.Divide: rectTransform.DOAnchorPos(new Vector2(targetTile.FractionSize, rectTransform.anchoredPosition.y), 0.1f); break;
                case OperationMode.Multiple: rectTransform.DOAnchorPos(new Vector2(targetTile.SizeDelta.x, rectTransform.anchoredPosition.y), 0.1f); break;
            }
        }

        public void SetYPos(float yPos)
        {
            // Skips the write when y is unchanged.
            if (rectTransform.anchoredPosition.y == yPos)
                return;
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, yPos);
        }

    }
}
