/*
 * Slides the equation panel along its anchored y with a 0.5 s OutBack tween, either from a button
 * toggle or when the panel is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace VALROVIA.NumberLine.Strategy
{
	[RequireComponent(typeof(Button))]
    public class StrategyEquationViewToggle : MonoBehaviour
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        private RectTransform viewTransform;
		
		[SerializeField]
        private bool isVisible = true;

		public void ToggleShowPanel()
		{
			// When the flag becomes true the panel moves down by its own height (200 tall goes to
			// y = -200), and when it becomes false it goes back to 0. DOKill stops a running slide
			// so two tweens don't fight.
			isVisible = !isVisible;
			
			viewTransform.DOKill();
			viewTransform.DOAnchorPos(new Vector2(0, isVisible ? -viewTransform.sizeDelta.y : 0), 0.5f).SetEase(Ease.OutBack);
		}

        public void Disable(bool disable)
        {
			// No-op when the interactable state already matches. Disabled goes to y = 30 and
			// enabled goes to 0, and the flag is cleared so the next toggle slides the panel down.
			if( button.interactable == !disable)
				return;
			button.interactable = !disable;
			
			viewTransform.DOKill();
			viewTransform.DOAnchorPos(new Vector2(0, disable ? 30 : 0), 0.5f).SetEase(Ease.OutBack);
            isVisible = false;
        }
    }
}
