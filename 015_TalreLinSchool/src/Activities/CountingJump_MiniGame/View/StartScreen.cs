/*
 * Builds the start screen's three player-count buttons, which report 1, 2 or 3 through
 * PlayerCountChoice and store the chosen count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CountingJump_MiniGame.View
{
    public class StartScreen : MonoBehaviour
    {
        [SerializeField] private Button onePlayerButton;
        [SerializeField] private Button twoPlayerButton;
        [SerializeField] private Button threePlayerButton;

        private Animator            animator;

        public delegate void StartScreenPlayerEvent(int playerCount);
        public event StartScreenPlayerEvent PlayerCountChoice;

        private int playerCount;

        public void Start()
        {
            // The listeners are added in Start, so the buttons do not respond before Start has
            // run.
            onePlayerButton.onClick.AddListener(()=> {ChoosePlayerCount(1);});
            twoPlayerButton.onClick.AddListener(()=> {ChoosePlayerCount(2);});
            threePlayerButton.onClick.AddListener(()=> {ChoosePlayerCount(3);});
        }

        public void ChoosePlayerCount(int playerCount)
        {
            // The event fires before the count is stored, so a handler that reads playerCount
            // still sees the previous choice.
            if(PlayerCountChoice != null) PlayerCountChoice(playerCount);
            this.playerCount = playerCount;
        }

        public void GoToGameModeScreen()
        {
            switch (playerCount)
            {
                case 1:
                {
                    break;
                }
                case 2:
                {
                    break;
                }
                case 3:
                {
                    break;
                }
            }
        }
    }
}
