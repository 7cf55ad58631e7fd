/*
 * Triggers the players' look-down reaction when a chasing platform comes close below them, and
 * plays the fear sound whenever the reaction starts. Dead players and players numbered -1 are
 * skipped, and pausing stops the checks by disabling the component.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlayerLookDownSystem : EntitySystem, IResumable
    {
        public float lookDownCoolDown = 3.5f;
        public float lookDownDistance = 2f;

        [Enject]
        private EntityModel<Player> players;
        
        [Enject]
        private EntityModel<ChasingPlatform> platforms;

        public void Update()
        {
            foreach (Player player in players)
            {
                if (!player.dead && player.number != -1)
                {                     
                    foreach (ChasingPlatform chaser in platforms)
                    {
                        // The difference is negative if the chaser is above, which also counts.
                        // Example: a player at 5 and a chaser at 3.5 give 1.5, under the default
                        // of 2. The sound plays only when LookDown returns true.
                        if (player.transform.position.y - chaser.transform.position.y < lookDownDistance)
                        {
                            if (player.LookDown(lookDownCoolDown))
                            {
                                GetSystem<MusicSystem>().Fear();
                            }
                        }
                    }
                }
            }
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
