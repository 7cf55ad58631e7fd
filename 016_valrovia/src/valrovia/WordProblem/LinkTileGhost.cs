/*
 * Animates a placeholder rectangle that previews where a dragged tile would attach to a target
 * tile and whether that link is allowed. Show grows the ghost out from the target over 0.15
 * seconds: along x for Left and Right, along y for the top and bottom sides. It also tints the
 * ghost with the default or disabled color. Hide shrinks it back toward the remembered target
 * coordinate along the same axis. Show stores the target position and side that Hide reads, so
 * Hide expects an earlier Show. Start zeroes the width so the ghost stays collapsed until first
 * shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
    public class LinkTileGhost : MonoBehaviour
    {

        RectTransform rectTransform;
        Vector2 linkTargetPos;
        LinkTileSide linkTileSide;

        [SerializeField]
        Color colorDefault;
        [SerializeField]
        Color colorDisable;
        Image ghostImage;
        [SerializeField]
        Image errorSign;

        private void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(0, rectTransform.sizeDelta.y);
            ghostImage = GetComponent<Image>();
        }

        // use current tile info to show ghost on current position
        public void Show(ValueTileBase currentTile, Vector2 targetPos, Vector2 targetSize, LinkTileSide side, bool canLink)
        {
            // Stops tweens still running on the rect so a new Show does not fight a Hide or an
            // earlier Show.
            DOTween.Kill(rectTransform);

            linkTargetPos = targetPos;
            linkTileSide = side;

            Vector2 sizeDelta = currentTile.SizeDelta;
            // A bracket takes the target's width so its preview spans the tile it would wrap.
            if (currentTile is ValueBracket)
                sizeDelta = new Vector2(targetSize.x, sizeDelta.y);
            float halfCurrrentWidth = sizeDelta.x / 2;
            float halfYSize = (sizeDelta.y + targetSize.y) / 2;

            // The ghost starts at the target's anchored position; each case then collapses the
            // axis it grows along and picks the tween end point.
            rectTransform.anchoredPosition = targetPos;
            switch (side)
            {
                case LinkTileSide.Left:
                    // Example: target at x=0, current width 100; the ghost starts at x=0 with
                    // width 0 and tweens to x=50 with width 100.
                    targetPos = new Vector2(targetPos.x + halfCurrrentWidth, targetPos.y);
                    rectTransform.sizeDelta = new Vector2(0, sizeDelta.y);
                    break;
                case LinkTileSide.Right:
                    targetPos = new Vector2(targetPos.x - halfCurrrentWidth, targetPos.y);
                    rectTransform.sizeDelta = new Vector2(0, sizeDelta.y);
                    break;
                case LinkTileSide.TopLeft:
                case LinkTileSide.TopRight:
                    rectTransform.sizeDelta = new Vector2(sizeDelta.x, 0);
                    // TopLeft shifts right by half the width and TopRight left by half. With
                    // target x=0 and width 80, TopLeft gives x=40. The end point is then halfYSize
                    // below the target; with heights 40 and 60 that is 50 below.
                    float xPosVar = linkTargetPos.x + (linkTileSide == LinkTileSide.TopLeft ? sizeDelta.x : -sizeDelta.x) / 2;
                    rectTransform.anchoredPosition = new Vector2(xPosVar, targetPos.y);
                    targetPos = new Vector2(xPosVar, targetPos.y - halfYSize);
                    break;
                case LinkTileSide.BottomLeft:
                case LinkTileSide.BottomRight:
                    rectTransform.sizeDelta = new Vector2(sizeDelta.x, 0);
                    float xPosVar2 = linkTargetPos.x + (linkTileSide == LinkTileSide.BottomLeft ? sizeDelta.x : -sizeDelta.x) / 2;
                    rectTransform.anchoredPosition = new Vector2(xPosVar2, targetPos.y);
                    // Bottom sides mirror the top ones and end halfYSize above the target
                    // position.
                    targetPos = new Vector2(xPosVar2, targetPos.y + halfYSize);
                    break;
            }

            rectTransform.DOSizeDelta(sizeDelta, 0.15f);
            rectTransform.DOAnchorPos(targetPos, 0.15f);
            SetCanLink(canLink);
        }

        void SetCanLink(bool b)
        {
            Color col = b ? colorDefault : colorDisable;
            // Returns when the tint already matches, so the error sign is only recolored when the
            // ghost color changes.
            if (ghostImage.color == col) return;
            ghostImage.color = col;
            // The error sign reuses the disabled color, at alpha 0.4 when linking is blocked and
            // alpha 0 when it is allowed.
            errorSign.color = new Color(colorDisable.r, colorDisable.g, colorDisable.b, b ? 0 : 0.4f);
        }

        public void Hide()
        {
            DOTween.Kill(rectTransform);
            // Collapses whichever axis Show grew over 0.1 seconds: width for Left and Right,
            // height for every other side. Meanwhile the ghost moves back to the stored target
            // coordinate on that axis.
            switch (linkTileSide)
            {
                case LinkTileSide.Left:
                case LinkTileSide.Right:
                    rectTransform.DOSizeDelta(new Vector2(0, rectTransform.sizeDelta.y), 0.1f);
                    rectTransform.DOAnchorPos(new Vector2(linkTargetPos.x, rectTransform.anchoredPosition.y), 0.1f);
                    break;
                default:
                    rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 0), 0.1f);
                    rectTransform.DOAnchorPos(new Vector2(rectTransform.anchoredPosition.x, linkTargetPos.y), 0.1f);
                    break;
            }
        }
    }
}
