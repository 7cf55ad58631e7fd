using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Utilities
{
    /// <summary>
    /// Scales the object up while the pointer is over it and back when it leaves.
    /// </summary>
    public class HoverScaleEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Vector3 scale = new Vector3(1.2f, 1.2f, 1);
        [SerializeField]
        private float animationDuration = 0.15f;

        private Vector3 cachedScale;

        private void Start()
        {
            // Captured once in Start, so a scale set later by other code is lost on exit.
            cachedScale = transform.localScale;
        }

        //Do this when the cursor enters the rect area of this selectable UI object.
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Starts a new tween on every enter and exit, with no kill of the previous one.
            transform.DOScale(scale, animationDuration);
        }

        //Do this when the cursor exits the rect area of this selectable UI object.
        public void OnPointerExit(PointerEventData eventData)
        {
            transform.DOScale(cachedScale, animationDuration);
        }
    }
}
