/*
 * Each frame, marks as busy those platforms whose number matches some player's number, after first
 * clearing every platform's busy flag so a platform a player has left stops being busy.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlatformBusySystem : EntitySystem
    {
        [Enject]
        private EntityModel<Player> players;

        [Enject]
        private EntityModel<Platform> platforms;


        public void Update()
        {
            platforms.ForEach(p =>
            {
                p.busy = false;
            });
            foreach (Player player in players)
            {
                // Only the first platform with that number is marked.
                Platform platform = platforms.Find(p => p.number == player.number);
                if (platform)
                {
                    platform.busy = true;
                }
            }
        }
    }
}
