/*
 * Pops up a color editor beside a selected tile group and applies a color picked from the palette
 * to that group. Show binds to the group, copies its current color into the palette border,
 * follows the group's move events, and hides when the group is destroyed. Picking a color sets the
 * group's color and then hides the editor.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.WordProblem
{
    public class TileGroupEditor : MonoBehaviour
    {

        RectTransform rectTransform;

        [SerializeField]
        ColorPalette colorPalette;

        ValueTileGroup currentGroup;

        bool isShowing;

        void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            transform.localScale = Vector3.zero;
            colorPalette.onColorSelected += OnClickChangeColor;
        }

        public void Show(ValueTileGroup group)
        {


            if (!isShowing)
                transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.OutBounce);

            currentGroup = group;

            colorPalette.ApplyColor(currentGroup.CurrentColor);

            // Removing before adding keeps one registration per handler when Show is called again
            // for the same group.
            currentGroup.onDestroyAction -= Hide;
            currentGroup.onDestroyAction += Hide;

            currentGroup.onMoveAction -= SetPos;
            currentGroup.onMoveAction += SetPos;

            SetPos();
        }

        void SetPos()
        {
            if (currentGroup == null) return;

            // Example: a group at x=200 with width 100 puts the editor at x=150, five units above
            // the group's y, tweened over 0.15 seconds.
            Vector2 pos = new Vector2(currentGroup.AnchorPos.x - currentGroup.SizeDelta.x / 2, currentGroup.AnchorPos.y);
            rectTransform.DOAnchorPos(new Vector2(pos.x, pos.y + 5), 0.15f).SetEase(Ease.OutCubic);
        }

        public void Hide()
        {
            // SetPos returns early once currentGroup is null, so move events that arrive after
            // Hide have no effect.
            currentGroup = null;
            transform.DOScale(Vector3.zero, 0.1f);
        }

        void OnClickChangeColor(Color color)
        {
            currentGroup.SetColor(color);
            Hide();
        }

        void OnDestroy()
        {
            colorPalette.onColorSelected -= OnClickChangeColor;
        }


    }
}
