/*
 * A button that flips the shared ExplorationMode.Enabled flag and swaps an image between the
 * active and inactive sprites to show the state. Start sets the sprite before wiring the click,
 * and OnDestroy clears the button's listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationModeToggler : MonoBehaviour
    {
        [Inject]
        ExplorationMode explorationMode;
        [SerializeField]
        Button toggle;
        [SerializeField]
        Image image;
        [SerializeField]
        Sprite activeSprite;
        [SerializeField]
        Sprite inactiveSprite;
        
        public void Start()
        {
            Refresh();
            toggle.onClick.AddListener(OnToggleRequest);
        }

        private void OnDestroy()
        {
            // RemoveAllListeners also drops runtime listeners that other scripts added to this
            // button.
            toggle.onClick.RemoveAllListeners();
        }

        private void OnToggleRequest()
        {
            // ExplorationModeVisibleComponent reads this flag only at Start, so toggling does not
            // restyle components that are already set up.
            explorationMode.Enabled = !explorationMode.Enabled;
            Refresh();
        }

        private void Refresh()
        {
            image.sprite = explorationMode.Enabled ? activeSprite : inactiveSprite;
        }
    }
}
