/*
 * Drives the slide-out add-dice menu and the remove-dice toggle. Turning the toggle on puts
 * DiceMain in Edit mode, and turning it off puts it in Roll mode. CloseRemoveDiceToggle only sets
 * the toggle off, so the mode change goes through the same listener.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace  VALROVIA.Dice
{
    public class DiceUI : MonoBehaviour
    {
        [Inject] private DiceMain main;

        [SerializeField] private RectTransform addDiceMenuRect;

        [SerializeField] private Toggle removeDiceToggle;

        void Start()
        {
            removeDiceToggle.onValueChanged.AddListener(OnToggleActiveRemoveDiceMode);
        }

        public void OnClickShowDiceMenu()
        {
            // The menu counts as shown when its x position is negative; each click flips that
            // state.
            ShowHideMenu(!(addDiceMenuRect.anchoredPosition.x < 0));
        }

        public void ShowHideMenu(bool show)
        {
            // Shown means x=-100 and hidden means x=0. The 0.25s tween runs only when the menu is
            // not already at the target position.
            int xValue = show ? -100 : 0;
            if (!Mathf.Approximately(addDiceMenuRect.anchoredPosition.x, xValue))
                addDiceMenuRect.DOAnchorPos(
                    new Vector2(xValue, addDiceMenuRect.anchoredPosition.y), 0.25f);
        }

        public void OnToggleActiveRemoveDiceMode(bool active)
        {
            main.ChangeDiceMode(active ? DiceStatus.Edit : DiceStatus.Roll);
        }

        public void CloseRemoveDiceToggle()
        {
            removeDiceToggle.isOn = false;
        }
    }
}
