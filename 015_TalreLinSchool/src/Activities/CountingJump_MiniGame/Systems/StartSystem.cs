/*
 * Switches the activity between the start screen and play. DisplayStartScreen runs on Start and
 * from the goToStart button: it resets all IResetable systems, hides the game-over screen and
 * pauses every IResumable system under the parent. When the start screen reports a player count,
 * OnPlayerCountChoice resets again, writes the count and newGame to the Game entity, resumes the
 * systems and hides the screen shortly after.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using TalreLin.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using TalreLin.School.Activities.CountingJump_MiniGame.View;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.AccountServices.Utilities;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class StartSystem : EntitySystem
    {
        [SerializeField]
        private StartScreen startScreen;

        [SerializeField]
        private Game game;

        [SerializeField]
        private Button goToStart;

        [SerializeField]
        private PlayerSystem playerSystem;

        [SerializeField]
        private PlatformGenerationSystem platformgenerationSystem;

        [SerializeField]
        TimedButton homeButton;

        public override void Start()
        {
            base.Start();
            goToStart.onClick.AddListener(() => DisplayStartScreen());
            startScreen.PlayerCountChoice += OnPlayerCountChoice;
            DisplayStartScreen();
        }

        private void OnPlayerCountChoice(int playerCount)
        {
            GetSystem<ResetSystem>().Reset();
            // PlayerSystem.Update reads playerCount and newGame and rebuilds the players from
            // them.
            game.playerCount = playerCount;
            game.newGame = true;
            var systems = transform.parent.GetComponentsInChildren<IResumable>().ToList();
            systems.ForEach(s => { s.OnResume(); });
            StartCoroutine(HideStartScreen());
            GetSystem<MusicSystem>().MusicUp();
        }

        public IEnumerator HideStartScreen()
        {
            // The start screen and home button are hidden, and ProCamera2D enabled, 0.1 s after
            // the choice.
            yield return new WaitForSeconds(0.1f);
            startScreen.gameObject.SetActive(false);
            homeButton.gameObject.SetActive(false);
            ProCamera2D.Instance.enabled = true;
        }

        public void DisplayStartScreen()
        {
            GetSystem<ResetSystem>().Reset();
            GetSystem<GameOverSystem>().HideGameOverScreen();
            var systems = transform.parent.GetComponentsInChildren<IResumable>().ToList();
            // The movement systems respond to OnPause by disabling themselves, so their Update
            // stops while the menu is shown.
            systems.ForEach(s => { s.OnPause(); });
            startScreen.gameObject.SetActive(true);
            homeButton.gameObject.SetActive(true);
            GetSystem<MusicSystem>().MusicDown();
        }

        public bool IsDisplaying()
        {
            return startScreen.gameObject.activeInHierarchy;
        }
    }
}
