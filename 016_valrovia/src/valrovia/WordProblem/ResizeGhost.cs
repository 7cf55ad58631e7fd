/*
 * Shows a bar of a given width at a given anchored position, and hides it by collapsing the width
 * to zero while its height stays as set. Awake hides it, so it starts invisible until Show.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    // observe resize over set threshold, to add/remove multication/fraction value
    public class ResizeGhost : MonoBehaviour
    {

        RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            Hide();
        }

        public void Show(float sizeX, Vector2 pos)
        {
            rectTransform.sizeDelta = new Vector2(sizeX, rectTransform.sizeDelta.y);
            rectTransform.anchoredPosition = pos;
        }

        public void Hide()
        {
            rectTransform.sizeDelta = new Vector2(0, rectTransform.sizeDelta.y);
        }
    }
}
