/*
 * Each frame, explodes every platform whose trigger has fired, skipping platforms already marked
 * as exploded, and plays the explosion sound only for platforms that are visible.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlatformExplosionSystem : EntitySystem
    {
        [Enject]
        private EntityModel<Platform> platforms;

        public void Update()
        {
            foreach (Platform platform in platforms)
            {
                if (platform.TriggerEnter && !platform.Exploded)
                {
                    platform.Explode();
                    // Off-screen platforms still explode, but silently.
                    if (platform.IsVisible())
                    {
                        GetSystem<MusicSystem>().PlatformExplosion();
                    }
                }
            }
        }
    }
}
