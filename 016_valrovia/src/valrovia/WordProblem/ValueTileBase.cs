/*
 * Implements a draggable, resizable UI tile that shows a model variable's name and value and can
 * be linked edge to edge with neighbour tiles. Awake reads the RectTransform's position and size
 * into AnchorPos and SizeDelta, creates the ModelVariable and wires its change events to the view.
 * StartMove, Move and EndMove drag the tile, and StartResize, Resize and ResizeEnd drag one edge
 * while GetResizeAddSize keeps both this tile and a stuck neighbour within the width bounds. After
 * any geometry change the side points are recomputed, and linked-tile fitting reads them. Each
 * link is stored on both tiles, on opposite resize points.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using VALROVIA.MultWario;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(ValueTileRef))]
    public class ValueTileBase : Trashable, IDraggableObject
    {
        /// <summary>
        /// Filled by RefreshView: textName with ModelVar.Name and textValue with
        /// ModelVar.ValueVisuel.
        /// </summary>
        [SerializeField]
        protected ShakeText textName;

        [SerializeField]
        protected ShakeText textValue;

        /// <summary>
        /// Its size is set to SizeDelta in Awake and in Resize(float, Vector2, float).
        /// </summary>
        BoxCollider2D collider;

        /// <summary>
        /// Edge handles for the left and right sides; each holds the neighbour tile linked on that
        /// side, and Awake initialises both with this tile.
        /// </summary>
        [SerializeField]
        protected TileResizePoint resizePointL;
        [SerializeField]
        protected TileResizePoint resizePointR;

        /// <summary>
        /// Width bounds used by GetResizeAddSize, both for this tile and for a neighbour stuck to
        /// the dragged edge.
        /// </summary>
        [SerializeField]
        protected float defaultMinSize = 50;
        [SerializeField]
        protected float maxSize = 500;

        [SerializeField]
        BubblePop bubblePopPrefab;

        /// <summary>
        /// Set by StartResize; picks which edge the current resize drag moves and the sign of the
        /// width change.
        /// </summary>
        protected LinkTileSide resizeSide;

        /// <summary>
        /// Snapshots taken in StartResize; each Resize call measures from these rather than from
        /// the last frame, so the drag is recomputed from its start every time.
        /// </summary>
        Vector2 originPos;
        Vector2 originDragPos;
        Vector2 originSize;

        public virtual float MinSize
        {
            get
            {
                return defaultMinSize;
            }
        }

        public ValueTileGroup CurrentGroup { get; private set; }

        protected RectTransform RectTransform { get; private set; }
        public Vector2 AnchorPos { get; protected set; }
        public Vector2 SizeDelta { get; protected set; }
        /// <summary>
        /// Width per unit of multiplicator, e.g. width 300 with Multiplicator 3 gives 100; a
        /// multiplicator of zero or less returns the raw width instead of dividing by it.
        /// </summary>
        public float FractionSize
        {
            get
            {
                if (this.ModelVar.Multiplicator <= 0)
                {
                    return this.SizeDelta.x;
                }
                else
                {
                    return this.SizeDelta.x / this.ModelVar.Multiplicator;
                }
            }
        }
        /// <summary>
        /// Edge midpoints in the parent's anchored space, rebuilt by RefreshSidePoints; linked-tile
        /// sizing and the static bracket snap read them.
        /// </summary>
        public Vector2 LeftPoint { get; protected set; }
        public Vector2 RightPoint { get; protected set; }
        public Vector2 BottomPoint { get; protected set; }
        public Vector2 TopPoint { get; protected set; }

        public Color CurrentColor { get; protected set; }
        public TileResizePoint ResizePointL => resizePointL;
        public TileResizePoint ResizePointR => resizePointR;
        public event Action onStartResizeAction;
        public event Action onResizeAction;
        public event Action onResizeEndAction;
        public event Action<ValueTileBase> onDestroyAction;
        public event Action onChangePosAction;
        public event Action<ValueTileBase> onMoveAction;
        public event Action<ValueTileBase> onMoveEndAction;
        public event Action<ValueTileBase> onClickedAction;
        public event Action<ValueTileBase> onChangeColorAction;
        public event Action<ValueTileBase> OnValueChange;
        public event Action<ValueTileBase> OnNameChange;
        public ModelVariable ModelVar { get; protected set; }
        public ValueTileRef TileRef { get; private set; }
        public bool ShowResult { get; private set; }



        /// <summary>
        /// RectTransform values must be read before RefreshSidePoints, since the side points derive
        /// from AnchorPos and SizeDelta; ModelVar must exist before its events are subscribed.
        /// </summary>
        protected virtual void Awake()
        {
            this.collider = GetComponent<BoxCollider2D>();
            this.RectTransform = GetComponent<RectTransform>();
            this.AnchorPos = RectTransform.anchoredPosition;
            this.SizeDelta = RectTransform.sizeDelta;
            RefreshSidePoints();

            this.ModelVar = new ModelVariable();
            this.TileRef = GetComponent<ValueTileRef>();
            

            this.resizePointL.Init(this);
            this.resizePointR.Init(this);
            this.collider.size = SizeDelta;

            this.ModelVar.OnValueChange += this.RefreshView;
            this.ModelVar.OnMultiplicatorChange += this.RefreshView;
            this.ModelVar.OnNameChange += this.RefreshView;
            this.ModelVar.OnNameChange += this.OnModelVarNameChange;
            this.ModelVar.OnValueChange += this.OnModelVarValueChange;


            // When the ValueTileRef applies a referenced value, both linked neighbours are
            // refitted to this tile's edges.
            this.TileRef.onApplyRefValueAction += this.AutoResizeLinkedTiles;
        }


        /// <summary>
        /// Pops the tile from 0.2 scale to full size in 0.3 seconds with an overshooting ease,
        /// spawns a bubble at its position under the same parent, and plays the AudioSource that
        /// must sit on this object.
        /// </summary>
        public void SpawnFeedback()
        {
            this.transform.localScale = new Vector3(0.2f, 0.2f);
            this.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            var bubblePop = Instantiate(this.bubblePopPrefab);
            bubblePop.Init(this.transform.parent, null, 80);
            bubblePop.transform.position = this.transform.position;
            
            GetComponent<AudioSource>().Play();
        }

        public virtual void SetGroup(ValueTileGroup group)
        {
            this.CurrentGroup = group;
        }


        public virtual void RefreshView()
        {
            this.textName.SetText(this.ModelVar.Name);
            this.textValue.SetText(this.ModelVar.ValueVisuel);
        }


        /// <summary>
        /// World-space offset between the pointer and the tile at StartMove, so the tile keeps its
        /// grab point instead of centring on the pointer.
        /// </summary>
        protected Vector2 moveOffset;

        public virtual void StartMove(Vector2 pos)
        {
            this.moveOffset = pos - new Vector2(transform.position.x, transform.position.y);
            this.BringToFront();
        }

        /// <summary>
        /// Until the pointer is at least 0.2 world units from the tile's offset-corrected position,
        /// IsDragging stays false and nothing moves; the call that crosses the threshold only sets
        /// IsDragging, and later calls move the tile.
        /// </summary>
        public virtual void Move(Vector2 pos)
        {
            var newPos = pos - this.moveOffset;
            if (!this.IsDragging)
            {
                if (Vector2.Distance(this.transform.position, newPos) >= 0.2f)
                {
                    this.IsDragging = true;
                }

                return;
            }

            // Keeps the current z; passing the new anchored position through SetAnchorPos with no
            // duration syncs AnchorPos and the side points and raises onChangePosAction.
            this.transform.position = new Vector3(newPos.x, newPos.y, this.transform.position.z);
            this.SetAnchorPos(this.RectTransform.anchoredPosition);

            if (this.onMoveAction != null)
            {
                this.onMoveAction(this);
            }
        }

        /// <summary>
        /// A press that never crossed the drag threshold is reported as a click rather than a move
        /// end.
        /// </summary>
        public void EndMove()
        {
            if (this.IsDragging)
            {
                this.IsDragging = false;
                if (onMoveEndAction != null)
                {
                    this.onMoveEndAction(this);
                }
            }
            else
            {
                if (this.onClickedAction != null)
                {
                    this.onClickedAction(this);
                }
            }
        }

        /// <summary>
        /// A grouped tile lets its group reorder as a whole; a lone tile becomes the last sibling
        /// so it draws above the others.
        /// </summary>
        public void BringToFront()
        {
            if (this.CurrentGroup != null)
            {
                this.CurrentGroup.BringToFront();
            }
            else
            {
                transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// AnchorPos and the side points take the target value at once, even when a tween animates
        /// the RectTransform, so link and resize logic sees the final position before the visual
        /// arrives.
        /// </summary>
        public void SetAnchorPos(Vector2 pos, float moveDuration = 0)
        {
            this.AnchorPos = pos;
            if (moveDuration > 0)
            {
                DOTween.To(() => { return this.RectTransform.anchoredPosition; }, x => this.RectTransform.anchoredPosition = x, this.AnchorPos, moveDuration);
            }
            else
            {
                this.RectTransform.anchoredPosition = this.AnchorPos;
            }
            this.RefreshSidePoints();
            if (this.onChangePosAction != null)
            {
                this.onChangePosAction();
            }
        }

        /// <summary>
        /// Like SetAnchorPos for size: SizeDelta and side points update at once while the visual
        /// may tween, and onResizeAction fires immediately.
        /// </summary>
        public void SetSize(Vector2 size, float moveDuration = 0)
        {
            this.SizeDelta = size;
            if (moveDuration > 0)
            {
                this.RectTransform.DOSizeDelta(this.SizeDelta, moveDuration);
            }
            else
            {
                this.RectTransform.sizeDelta = this.SizeDelta;
            }
            this.RefreshSidePoints();
            if (this.onResizeAction != null)
            {
                this.onResizeAction();
            }
        }

        /// <summary>
        /// Sets IsDragging and converts the pointer into the parent's local space, the space the
        /// drag comparisons use, before snapshotting position, size and side.
        /// </summary>
        public void StartResize(Vector2 pos, LinkTileSide side)
        {
            this.IsDragging = true;
            this.originDragPos = transform.parent.InverseTransformPoint(pos);
            this.originPos = this.AnchorPos;
            this.resizeSide = side;
            this.originSize = this.SizeDelta;

            if (this.onStartResizeAction != null)
            {
                this.onStartResizeAction();
            }
        }

        /// <summary>
        /// The width changes by the drag for the right edge and by its negation for the left, and
        /// the centre moves by half the drag so the opposite edge stays put: width 200 centred at
        /// 0, right edge dragged +40 gives width 240 at centre 20 with the left edge still at -100.
        /// </summary>
        public void Resize(Vector2 dragPos)
        {
            dragPos = transform.parent.InverseTransformPoint(dragPos);
            var resizeAddSize = GetResizeAddSize(dragPos);
            var newSize = this.originSize.x + (this.resizeSide == LinkTileSide.Left ? -resizeAddSize : resizeAddSize);
            // Drags under one unit and drags that would leave the width unchanged are ignored.
            if (Mathf.Abs(resizeAddSize) < 1 || newSize == this.SizeDelta.x)
            {
                return;
            }
            this.Resize(newSize, new Vector2(this.originPos.x + resizeAddSize / 2, this.originPos.y));

            // A neighbour stuck to the dragged edge is refitted without animation, so both tiles
            // move together during the drag.
            var linkPointRef = this.resizeSide == LinkTileSide.Left ? this.resizePointL : this.resizePointR;
            {
                if (linkPointRef.IsStickWithLinkedTile())
                {
                    this.ResizeLinkedTile(this.resizeSide, false);
                }
            }
        }


        /// <summary>
        /// Returns the signed x drag distance after clamping. Example, right edge: width 200,
        /// neighbour 100, MinSize 50, drag +80 would shrink the neighbour to 20, so the drag is cut
        /// by 30 to +50. Drag +400 on its own gives 600 &gt; maxSize 500, cut by 100 to +300.
        /// </summary>
        protected float GetResizeAddSize(Vector2 dragPos)
        {
            var dragDiff = dragPos.x - this.originDragPos.x;
            var newSize = this.originSize.x + (this.resizeSide == LinkTileSide.Left ? -dragDiff : dragDiff);
            var currentSize = this.SizeDelta.x;

            // Special case for static valueBracket.
            var linkTileSideRef = this.resizeSide == LinkTileSide.Left ? this.resizePointL : this.resizePointR;
            var linkedTile = linkTileSideRef.LinkedTile;
            if (linkTileSideRef.IsStickWithLinkedTile())
            {
                // Dragging the left edge onto or past a static bracket's right point snaps the
                // edge to that point and returns without further clamping.
                if (this.resizeSide == LinkTileSide.Left && dragPos.x <= linkedTile.RightPoint.x
                    && linkedTile is ValueBracket && (linkedTile as ValueBracket).IsStatic)
                {
                    dragDiff = linkedTile.RightPoint.x - (this.originPos.x - this.originSize.x / 2);
                    return dragDiff;
                }


                // The neighbour loses whatever this tile gains over its current width; it is
                // checked against this tile's MinSize and maxSize, and the excess is taken back
                // from the drag.
                var linkedTileNewSize = linkedTile.SizeDelta.x - (newSize - currentSize);
                if (linkedTileNewSize < this.MinSize || linkedTileNewSize > this.maxSize)
                {
                    var addSize = (linkedTileNewSize < this.MinSize ? this.MinSize : this.maxSize) - linkedTileNewSize;
                    dragDiff += this.resizeSide == LinkTileSide.Left ? addSize : -addSize;
                    newSize = this.originSize.x + (this.resizeSide == LinkTileSide.Left ? -dragDiff : dragDiff);
                }
            }

            // Clamps this tile's own width; for the left edge the correction is added, since a
            // left drag is negative when the tile grows.
            if (newSize < this.MinSize || newSize > this.maxSize)
            {
                var addSize = newSize - (newSize < this.MinSize ? this.MinSize : this.maxSize);
                dragDiff += this.resizeSide == LinkTileSide.Left ? addSize : -addSize;
            }

            return dragDiff;
        }

        /// <summary>
        /// Clears the IsDragging flag that StartResize set and notifies listeners.
        /// </summary>
        public void ResizeEnd()
        {
            this.IsDragging = false;
            if (this.onResizeEndAction != null)
            {
                this.onResizeEndAction();
            }
        }

        /// <summary>
        /// Height stays at the RectTransform's current height; logical size, position and side
        /// points update before any tween starts, and the collider takes the target size at once.
        /// </summary>
        public virtual void Resize(float sizeX, Vector2 pos, float moveDuration = 0)
        {
            this.SizeDelta = new Vector2(sizeX, this.RectTransform.sizeDelta.y);
            this.AnchorPos = new Vector2(pos.x, pos.y);
            this.RefreshSidePoints();
            if (moveDuration > 0)
            {
                DOTween.To(() => { return this.RectTransform.sizeDelta; }, x => this.RectTransform.sizeDelta = x, this.SizeDelta, moveDuration);
                DOTween.To(() => { return this.RectTransform.anchoredPosition; }, x => this.RectTransform.anchoredPosition = x, this.AnchorPos, moveDuration);
            }
            else
            {
                this.RectTransform.sizeDelta = this.SizeDelta;
                this.RectTransform.anchoredPosition = this.AnchorPos;
            }
            this.collider.size = this.SizeDelta;

            if (this.onResizeAction != null)
            {
                this.onResizeAction();
            }
        }

        /// <summary>
        /// Treats AnchorPos as the centre: centre (0,0) with size (200,60) gives left (-100,0),
        /// right (100,0), bottom (0,-30), top (0,30).
        /// </summary>
        void RefreshSidePoints()
        {
            var halfSizeX = this.SizeDelta.x / 2;
            var halfSizeY = this.SizeDelta.y / 2;
            this.LeftPoint = new Vector2(this.AnchorPos.x - halfSizeX, this.AnchorPos.y);
            this.RightPoint = new Vector2(this.AnchorPos.x + halfSizeX, this.AnchorPos.y);
            this.BottomPoint = new Vector2(this.AnchorPos.x, this.AnchorPos.y - halfSizeY);
            this.TopPoint = new Vector2(this.AnchorPos.x, this.AnchorPos.y + halfSizeY);
        }

        /// <summary>
        /// Refits both neighbours; sides without a link or with a static bracket are skipped inside
        /// ResizeLinkedTile.
        /// </summary>
        void AutoResizeLinkedTiles()
        {
            this.ResizeLinkedTile(LinkTileSide.Left);
            this.ResizeLinkedTile(LinkTileSide.Right);
        }

        /// <summary>
        /// The neighbour spans from its own far edge to this tile's facing edge and is centred
        /// between them at this tile's y: this left edge -100 and neighbour left edge -250 give
        /// width 150 centred at -175. It animates over 0.1 seconds unless animate is false.
        /// </summary>
        void ResizeLinkedTile(LinkTileSide side, bool animate = true)
        {
            var linkPointRef = (side == LinkTileSide.Left ? this.resizePointL : this.resizePointR);
            if (linkPointRef.LinkedTile == null)
            {
                return;
            }
            if (linkPointRef.LinkedTile is ValueBracket && (linkPointRef.LinkedTile as ValueBracket).IsStatic)
            {
                return;
            }

            var linkedTile = linkPointRef.LinkedTile;
            float newSizeX = 0;
            Vector2 newPos = Vector2.zero;
            switch (side)
            {
                case LinkTileSide.Left:
                    newSizeX = Mathf.Abs(this.LeftPoint.x - linkedTile.LeftPoint.x);
                    newPos = new Vector2(this.LeftPoint.x - newSizeX / 2, this.AnchorPos.y);
                    break;
                case LinkTileSide.Right:
                    newSizeX = Mathf.Abs(linkedTile.RightPoint.x - this.RightPoint.x);
                    newPos = new Vector2(this.RightPoint.x + newSizeX / 2, this.AnchorPos.y);
                    break;
            }
            linkedTile.Resize(newSizeX, newPos, animate ? 0.1f : 0);
        }

        /// <summary>
        /// Records the link on both tiles, on opposite resize points, so either side can find the
        /// other; a null or self target is ignored.
        /// </summary>
        public void SetLinkedLRTile(ValueTileBase tileToLink, LinkTileSide linkSide)
        {
            if (tileToLink == null || tileToLink == this)
            {
                return;
            }
            switch (linkSide)
            {
                case LinkTileSide.Left:
                    resizePointL.SetLinkedTile(tileToLink);
                    tileToLink.ResizePointR.SetLinkedTile(this);
                    break;

                case LinkTileSide.Right:
                    resizePointR.SetLinkedTile(tileToLink);
                    tileToLink.ResizePointL.SetLinkedTile(this);
                    break;
            }
        }

        /// <summary>
        /// The bubble plays at the neighbour's touching edge before the link is cleared on both
        /// tiles, since it needs the neighbour; an empty side does nothing.
        /// </summary>
        public void RemoveLinkedTile(LinkTileSide linkSide)
        {
            if (linkSide == LinkTileSide.Left)
            {
                if (resizePointL.LinkedTile != null)
                {
                    PlayUnlinkFeedback(resizePointL.LinkedTile.RightPoint);
                    this.resizePointL.LinkedTile.ResizePointR.SetLinkedTile(null);
                    this.resizePointL.SetLinkedTile(null);
                }
            }
            else
            {
                if (this.resizePointR.LinkedTile != null)
                {
                    PlayUnlinkFeedback(resizePointR.LinkedTile.LeftPoint);
                    this.resizePointR.LinkedTile.ResizePointL.SetLinkedTile(null);
                    resizePointR.SetLinkedTile(null);
                }
            }
        }

        /// <summary>
        /// A side can take a new link only while empty; any other enum value returns true.
        /// </summary>
        internal bool CanLinkWithSide(LinkTileSide side)
        {
            switch (side)
            {
                case LinkTileSide.Left:
                    return this.resizePointL.LinkedTile == null;


                case LinkTileSide.Right:
                    return this.resizePointR.LinkedTile == null;
            }
            return true;
        }

        /// <summary>
        /// True when every linked side is stuck to its neighbour; an unlinked side counts as
        /// satisfied.
        /// </summary>
        public bool IsStickLeftRight()
        {
            var leftStick = this.resizePointL.LinkedTile == null || this.resizePointL.IsStickWithLinkedTile();
            var rightStick = this.resizePointR.LinkedTile == null || this.resizePointR.IsStickWithLinkedTile();
            return leftStick && rightStick;
        }


        /// <summary>
        /// pos is an anchored position in the parent, the same space as the side points.
        /// </summary>
        void PlayUnlinkFeedback(Vector2 pos)
        {
            var bubblePop = Instantiate(this.bubblePopPrefab);
            bubblePop.Init(this.transform.parent);
            bubblePop.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        #region Trash

        /// <summary>
        /// Repeat calls on a deleted tile are ignored; a grouped tile trashes its whole group
        /// instead of itself.
        /// </summary>
        public override void Trash()
        {
            if (this.IsDeleted)
            {
                return;
            }

            if (this.CurrentGroup != null)
            {
                this.CurrentGroup.Trash();
            }
            else
            {
                this.DestroyObject();
            }
        }

        /// <summary>
        /// Marks the tile deleted and hands it to onDestroyAction listeners; the GameObject itself
        /// is not destroyed here.
        /// </summary>
        public virtual void DestroyObject()
        {
            this.IsDeleted = true;
            if (this.onDestroyAction != null)
            {
                this.onDestroyAction(this);
            }
        }
        #endregion

        /// <summary>
        /// SetColor applies the colour and then notifies; ApplyColor alone records it without
        /// raising onChangeColorAction.
        /// </summary>
        public void SetColor(Color _color)
        {
            ApplyColor(_color);
            if (onChangeColorAction != null)
            {
                onChangeColorAction.Invoke(this);
            }
        }

        public virtual void ApplyColor(Color _color)
        {
            this.CurrentColor = _color;
        }

        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void RemoveRefTile(LinkTileSide side)
        {

        }

        /// <summary>
        /// Events are unhooked while the three setters copy the target's value, multiplicator and
        /// name, so the copy neither refreshes the view three times nor raises OnValueChange or
        /// OnNameChange; a single RefreshView follows the resubscription.
        /// </summary>
        public void ApplyModelVariable(ModelVariable targetModel)
        {
            this.ModelVar.OnValueChange -= this.RefreshView;
            this.ModelVar.OnMultiplicatorChange -= this.RefreshView;
            this.ModelVar.OnNameChange -= this.RefreshView;
            this.ModelVar.OnNameChange -= this.OnModelVarNameChange;
            this.ModelVar.OnValueChange -= this.OnModelVarValueChange;

            this.ModelVar.SetValue(targetModel.Value);
            this.ModelVar.SetMultiplicator(targetModel.Multiplicator);
            this.ModelVar.SetName(targetModel.Name);

            this.ModelVar.OnValueChange += this.RefreshView;
            this.ModelVar.OnMultiplicatorChange += this.RefreshView;
            this.ModelVar.OnNameChange += this.RefreshView;
            this.ModelVar.OnNameChange += this.OnModelVarNameChange;
            this.ModelVar.OnValueChange += this.OnModelVarValueChange;

            this.RefreshView();
        }


        /// <summary>
        /// Re-raises the model's value change with this tile as the sender.
        /// </summary>
        protected void OnModelVarValueChange()
        {
            if(this.OnValueChange != null)
            {
                this.OnValueChange(this);
            }
        }

        /// <summary>
        /// Re-raises the model's name change with this tile as the sender.
        /// </summary>
        protected void OnModelVarNameChange()
        {
            if(this.OnNameChange != null)
            {
                this.OnNameChange(this);
            }
        }


        /// <summary>
        /// Only records the flag in this class; subclasses can override to act on it.
        /// </summary>
        public virtual void ShowTileResult(bool show)
        {
            this.ShowResult = show;
        }

    }
}
