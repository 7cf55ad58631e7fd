/*
 * Updates each Score from the Player on the same GameObject. On add, the score is paired with that
 * Player, and every frame it takes the player's number once the player has landed, that is, when
 * numberOver equals number.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using System.Collections.Generic;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class ScoreSystem : EntitySystem
    {
        [Enject(mayBeNull: true)]
        private EntityModel<Score> scores;

        private readonly Dictionary<Score, Player> scorePlayerMap = new Dictionary<Score, Player>();

        public override void Start()
        {
            base.Start();

            scores.OnEntityAdded += OnScoreAdded;
            scores.OnEntityRemoved += OnScoreRemoved;
        }
        private void OnScoreAdded(Score entity)
        {
            // The pairing is looked up once, when the score is added.
            scorePlayerMap[entity] = entity.GetComponent<Player>();
        }

        private void OnScoreRemoved(Score entity)
        {
            scorePlayerMap.Remove(entity);
        }

        public void Update()
        {
            foreach (var score in scores)
            {
                Player p = scorePlayerMap[score];
                // Movement sets number at take-off and numberOver on landing, so scores change
                // only after a finished jump, and UpdateScore is called every frame while they
                // match.
                if(p.numberOver == p.number)
                {
                    score.UpdateScore(p.number);
                }
            }
        }
    }
}
