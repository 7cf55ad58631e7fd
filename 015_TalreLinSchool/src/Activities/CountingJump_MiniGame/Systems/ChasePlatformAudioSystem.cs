/*
 * Plays the music system's fail sound while a chasing platform stays near the bottom of the camera
 * view, and also whenever a player's TriggerEnter is set. One elapsed timer is shared by all
 * chasing platforms. While the first condition holds, the sound repeats each time the timer passes
 * failSoundInterval seconds (5 s by default), and the timer is then cleared.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class ChasePlatformAudioSystem : EntitySystem
    {
        [Enject(true)] private EntityModel<ChasingPlatform> chasingPlatforms;
        [Enject(true)] private EntityModel<Player> players;

        public float failSoundInterval = 5f;

        private float elapsed = 0f;

        public void Update()
        {
            foreach (ChasingPlatform p in chasingPlatforms)
            {
                // The platform counts as close when it lies less than 1 unit below the view's
                // bottom edge (camera y minus orthographic size) or anywhere above that edge.
                // Because the timer is shared, any chasing platform outside this range clears it
                // for that frame.
                if (Camera.main.transform.position.y - Camera.main.orthographicSize - p.transform.position.y < 1f)
                {
                    elapsed += Time.deltaTime;
                    if (elapsed > failSoundInterval)
                    {
                        GetSystem<MusicSystem>().Fail();
                        elapsed = 0f;
                    }
                }
                else
                {
                    elapsed = 0f;
                }
            }
            foreach (Player p in players)
            {
                if (p.TriggerEnter)
                {
                    GetSystem<MusicSystem>().Fail();
                    elapsed = 0f;
                }
            }
        }
    }
}
