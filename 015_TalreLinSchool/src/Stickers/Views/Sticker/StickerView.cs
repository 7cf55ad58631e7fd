/*
 * Shows a desktop Element with an image and reacts to taps. A tap can bring the element to the
 * front, or flip the image horizontally through a UIFlippable and raise onFlip. While the view is
 * not interactable, taps are ignored and the element's Movable is off; its earlier enabled state
 * is saved and restored later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Element = TalreLin.School.Stickers.Views.Desktop.Element;

namespace TalreLin.School.Stickers.Views.Sticker
{
    public class StickerView : MonoBehaviour
    {
        public delegate void StickerViewEvent(StickerView sticker);
        /// <summary>
        /// Raised only for a flip caused by a tap, not by SetHorizontalFlip or a direct
        /// ToggleHorizontalFlip call.
        /// </summary>
        public event StickerViewEvent onFlip;

        [Header("Dependencies")]
        [SerializeField] protected Element element;
        [SerializeField] protected Image image;

        [Header("Parameters")]
        [SerializeField] protected bool setOnTopWhenTap;
        [SerializeField] bool flipWhenTap;
        [SerializeField] protected bool interactable = true;
        /// <summary>
        /// Stores Movable.enabled as it was when interaction was turned off, so it can be restored
        /// when interaction is turned on again.
        /// </summary>
        protected bool moveEnabled;

        public Element Element
        {
            get { return element; }
        }

        public bool FlipWhenTap
        {
            get { return flipWhenTap; }
            set { flipWhenTap = value; }
        }

        public virtual void Start()
        {
            element.onTap += OnTap;
            // Applies the serialized value. When it is already true this changes nothing, because
            // SetInteractable acts only on a change; a serialized false saves the move state and
            // turns movement off.
            bool initialInteractable = interactable;
            interactable = true;
            SetInteractable(initialInteractable);
        }

        protected virtual void OnTap(Element e)
        {
            if (interactable)
            {
                if (setOnTopWhenTap)
                {
                    // The last sibling is drawn last, so it appears above the other elements under
                    // the same parent.
                    e.transform.SetAsLastSibling();
                }
                if (flipWhenTap)
                {
                    ToggleHorizontalFlip();
                    onFlip?.Invoke(this);
                }
            }
        }

        public void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
            image.SetNativeSize();
        }

        public virtual void SetImageScaleFactor(float scaleFactor)
        {
            // Scales only the image's transform, so the element's own rect is not changed.
            this.image.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        }

        public void SetHorizontalFlip(bool flip)
        {
            // With no UIFlippable on the image, the flip methods do nothing and GetHorizontalFlip
            // returns false.
            UIFlippable uiFlippable = image.GetComponent<UIFlippable>();
            if (uiFlippable)
            {
                uiFlippable.horizontal = flip;
                // Marks the mesh dirty so the graphic is rebuilt and the new flip is shown.
                uiFlippable.GetComponent<Graphic>()?.SetVerticesDirty();
            }
        }

        public bool GetHorizontalFlip()
        {
            UIFlippable uiFlippable = image.GetComponent<UIFlippable>();
            return uiFlippable && uiFlippable.horizontal;
        }

        public void ToggleHorizontalFlip()
        {
            UIFlippable uiFlippable = image.GetComponent<UIFlippable>();
            if (uiFlippable)
            {
                uiFlippable.horizontal = !uiFlippable.horizontal;
                uiFlippable.GetComponent<Graphic>()?.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Acts only when the value changes. If Movable is on, SetInteractable(false) saves true
        /// and turns it off, and SetInteractable(true) turns it back on. A second false call does
        /// not overwrite the saved value. Any change to Movable.enabled while the view is not
        /// interactable is replaced when interaction is turned back on.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            if (this.interactable && !interactable)
            {
                moveEnabled = element.Movable.enabled;
                element.Movable.enabled = false;
            }
            if (!this.interactable && interactable)
            {
                element.Movable.enabled = moveEnabled;
            }
            this.interactable = interactable;
        }

        public bool GetInteractable()
        {
            return interactable;
        }
    }
}
