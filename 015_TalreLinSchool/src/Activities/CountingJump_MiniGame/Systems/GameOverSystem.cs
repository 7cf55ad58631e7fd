/*
 * Watches for the moment when at most one player is still alive. It then pauses every resumable
 * system under the same parent and, 1.5 seconds later, shows the game-over screen and tells every
 * IGameOver handler which player remains. The screen's restart callback resets the game, resumes
 * the systems and hides the screen.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using TalreLin.School.Activities.CountingJump_MiniGame.View;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class GameOverSystem : EntitySystem, IResumable
    {
        [Enject(true)] private EntityModel<Player> players;

        [SerializeField] private GameOverScreen gameOverScreen;
        
        private int deadPlayers;

        public override void Start()
        {
            gameOverScreen.gameObject.SetActive(false);
        }

        public void Update()
        {
            deadPlayers = players.FindAll(p => p.dead).Count;
            // With one player the game ends on that player's death; with three players it ends
            // when two are dead. The pause in GameOver also disables this system, which stops
            // Update from calling it again.
            if (deadPlayers > 0 && deadPlayers >= players.Count - 1 && players.Count > 0)
                GameOver();
        }

        private void GameOver()
        {
            transform.parent.GetComponentsInChildren<IResumable>().ToList().ToList().ForEach(r => r.OnPause());
            // Invoke finds the method by name, so DisplayGameOver must keep that name.
            Invoke("DisplayGameOver", 1.5f);
        }

        private void DisplayGameOver()
        {
            if(GetSystem<StartSystem>().IsDisplaying()) return;
            var remainingPlayer = players.Find(p => !p.dead);
            // Single player: success when numberOver reaches the score. All dead: black, with -1.
            // Otherwise the survivor's color and numbers are shown.
            if (players.Count == 1)
            {
                var numberOverPlayer = (players.entity).GetComponent<Player>().numberOver;
                var scoreSingle = (players.entity).GetComponent<Score>().Value;
                gameOverScreen.Display("", "", players.entity.color, RestartGame, numberOverPlayer, numberOverPlayer >= scoreSingle);
            }
            else if (deadPlayers == players.Count)
            {
                gameOverScreen.Display("", "", Color.black, RestartGame, -1, true);
            }
            else
            {
                var numberOverPlayer = remainingPlayer.GetComponent<Player>().numberOver;
                var scoreSingle = remainingPlayer.GetComponent<Score>().Value;
                gameOverScreen.Display("", "", remainingPlayer.color, RestartGame, numberOverPlayer, numberOverPlayer >= scoreSingle);
            }
            transform.parent.GetComponentsInChildren<IGameOver>().ToList().ForEach(g => g.OnGameOver(remainingPlayer));
        }

        private void RestartGame()
        {
			// The reset runs before the resume, so the systems start again from the reset state.
			GetSystem<ResetSystem>().Reset();
            transform.parent.GetComponentsInChildren<IResumable>().ToList().ForEach(r => r.OnResume());
            HideGameOverScreen();
        }

        public void HideGameOverScreen()
        {
            gameOverScreen.gameObject.SetActive(false);
        }

        public void OnPause()
        {
            enabled = false;
        }

        public void OnResume()
        {
            enabled = true;
        }
    }
}
