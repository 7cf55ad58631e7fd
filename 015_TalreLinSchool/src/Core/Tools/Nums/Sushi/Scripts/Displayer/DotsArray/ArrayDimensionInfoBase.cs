/*
 * Describes a label attached to one side of a dot array. It stores the array size, an anchor and
 * an offset, and each setter recomputes the position through the subclass's RefreshPosition.
 * Changing the size also raises onArraySizeChange, which auto-sizers listen to. Visibility is
 * shown by scaling the object to one or zero: the scale is tweened while the object is active and
 * snapped when it is inactive. Either way the flag and the onVisibleChange event are updated
 * first.
 */
using TalreLin.School.Core.Tools.TextDisplayer;
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public abstract class ArrayDimensionInfoBase : MonoBehaviour, IArrayDimensionInfo, ITextDisplayer, IView
    {
        /// <summary>
        /// Assigning through this setter adds the handler to the event instead of replacing the
        /// handlers already there.
        /// </summary>
        public System.Action<IView> OnVisibleChange { get => onVisibleChange; set => onVisibleChange += value; }
        public bool Visible 
        { 
            get => isVisible; 
            set => SetVisible(value);
        }

        public Vector2Int ArraySize 
        { 
            get => arraySize;
            set => SetArraySize(value); 
        }

        public DotsArray.DotsArrayDimensionAnchor Anchor 
        { 
            get => anchor; 
            set => SetAnchor(value);
        }

        public Vector2 Offset 
        { 
            get => offset; 
            set => SetOffset(value); 
        }

        [SerializeField] protected string textToDisplay = "";
        [SerializeField] protected Color textColor = Color.white;

        [SerializeField] protected DotsArray.DotsArrayDimensionAnchor anchor;

        [SerializeField] protected Vector2 offset = Vector2.zero;
        [SerializeField] protected Vector2Int arraySize = Vector2Int.zero; 

        private bool isVisible = true;
        private event Action<IView> onVisibleChange;
        /// <summary>
        /// Raised after the new size is stored and the position is refreshed, with this component
        /// as the argument.
        /// </summary>
        public event Action<IArrayDimensionInfo> onArraySizeChange; 

        public string GetText()
        {
            return textToDisplay;
        }

        public virtual void SetVisible(bool visible)
        {
            // Stops any earlier visibility coroutine on this component, so only the latest request
            // drives the flag and the event.
            base.StopAllCoroutines();

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(SetVisibleAsync(visible));
            }
            else
            {
                // While the object is inactive a coroutine cannot run. The requested value is
                // stored and the scale snaps to it.
                isVisible = visible;
                onVisibleChange?.Invoke(this);
                Vector3 scale = visible ? Vector3.one : Vector3.zero;
                this.transform.localScale = scale;
            }
        }

        /// <summary>
        /// The flag and the event change at once, before the 0.15 second OutQuad scale tween toward
        /// one or zero has played.
        /// </summary>
        public virtual IEnumerator SetVisibleAsync(bool visible)
        {
            isVisible = visible;
            onVisibleChange?.Invoke(this);

            Vector3 scale = visible ? Vector3.one : Vector3.zero;
            yield return this.transform
                .DOScale(scale, 0.15f)
                .SetEase(Ease.OutQuad);
        }

        public virtual void SetText(string text)
        {
            textToDisplay = text;
        }

        public virtual void SetTextColor(Color color)
        {
            textColor = color;
        }

        protected virtual void SetAnchor(DotsArray.DotsArrayDimensionAnchor anchor)
        {
            this.anchor = anchor;
            RefreshPosition();
        }

        protected virtual void SetOffset(Vector2 offset)
        {
            this.offset = offset;
            RefreshPosition();
        }

        /// <summary>
        /// The position is refreshed before listeners are notified, so auto-sizers reacting to the
        /// event see the label already moved for the new size.
        /// </summary>
        protected virtual void SetArraySize(Vector2Int arraySize)
        {
            this.arraySize = arraySize;
            RefreshPosition();
            onArraySizeChange?.Invoke(this);
        }

        /// <summary>
        /// Maps the anchor to a point on the array rectangle from (0,0) to arraySize, then adds
        /// offset. For example, arraySize (4,3) with UP gives (2,3), and an offset of (0,0.5) makes
        /// it (2,3.5). CENTER gives (2,1.5).
        /// </summary>
        protected virtual Vector2 CaulculatePosition()
        {
            Vector2 position = Vector2.zero;
            switch (anchor)
            {
                case DotsArray.DotsArrayDimensionAnchor.UP:
                    position.x = arraySize.x * 0.5f;
                    position.y = arraySize.y;
                    break;
                case DotsArray.DotsArrayDimensionAnchor.DOWN:
                    position.x = arraySize.x * 0.5f;
                    position.y = 0;
                    break;
                case DotsArray.DotsArrayDimensionAnchor.LEFT:
                    position.x = 0;
                    position.y = arraySize.y*0.5f;
                    break;
                case DotsArray.DotsArrayDimensionAnchor.RIGHT:
                    position.x = arraySize.x;
                    position.y = arraySize.y*0.5f;
                    break;
                case DotsArray.DotsArrayDimensionAnchor.CENTER:
                    position.x = arraySize.x * 0.5f;
                    position.y = arraySize.y * 0.5f;
                    break;
            }

            position += offset;
            return position;
        }

        /// <summary>
        /// Subclasses decide how the computed point is applied.
        /// </summary>
        public abstract void RefreshPosition();
    }
}
