/*
 * Shows the score panel only while no player has its flag set, and feeds it the highest Score
 * value each frame.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.View;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class ScoreViewSystem : EntitySystem
    {
        [Enject(mayBeNull: true)]
        private EntityModel<Player> players;

        [Enject(mayBeNull: true)]
        private EntityModel<Score> scores;

        [SerializeField]
        private ScoreView scoreView;

        public void Update()
        {
            int flaggedPlayers = players.FindAll(p => p.flag).Count;
            // SetActive is called only when the state changes, not every frame.
            if (flaggedPlayers > 0 && scoreView.gameObject.activeInHierarchy)
            {
                scoreView.gameObject.SetActive(false);
            }else if(flaggedPlayers == 0 && !scoreView.gameObject.activeInHierarchy)
            {
                scoreView.gameObject.SetActive(true);
            }
            // Shows 0 when scores.entity is not set.
            scoreView.score = scores.entity ? scores.Max(s => s.Value) : 0;
        }
    }
}
