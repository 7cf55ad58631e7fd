/*
 * Plays the game's music and sound effects from audio sources set in the inspector. A reset starts
 * the background music at volume 0.6. Game over lowers it to 0.3 and plays a win or fail sound.
 * The other public methods start single effects.
 */
using TalreLin.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class MusicSystem : EntitySystem, IResetable, IGameOver
    {
        [SerializeField] private AudioSource music;
        [SerializeField] private AudioSource winMusic;
        [SerializeField] private AudioSource failMusic;
        [SerializeField] private AudioSource platformExplosion;
        [SerializeField] private AudioSource fear;
        [SerializeField] private AudioSource happyJump1;
        [SerializeField] private AudioSource happyJump2;
        [SerializeField] private AudioSource happyJump3;
        [SerializeField] private AudioSource playerExplosion;

        public void OnGameOver(Player player = null)
        {
            // A given player counts as a win; no player, or a destroyed one, plays the fail sound.
            if (player)
                winMusic.Play();
            else
                failMusic.Play();
            MusicDown();
        }
        public void OnReset()
        {
            music.Play();
            MusicUp();
        }

        public void MusicDown()
        {
            music.volume = 0.3f;
        }

        public void MusicUp()
        {
            music.volume = 0.6f;
        }

        public void Fail()
        {
            failMusic.Play();
        }

        public void PlatformExplosion()
        {
            platformExplosion.Play();
        }

        public void Fear()
        {
            fear.Play();
            // Plays the fear sound again after 0.5 to 0.9 seconds; Invoke finds Fear2 by name.
            Invoke("Fear2", Random.Range(0.5f, 0.9f));
        }

        public void Fear2()
        {
            fear.Play();
        }

        public void Happy()
        {
            // The integer overload leaves out the upper bound, so i is 0, 1 or 2 and each jump
            // sound is equally likely.
            int i = Random.Range(0, 3);
            switch (i)
            {
                case 0:
                    happyJump1.Play();
                    break;
                case 1:
                    happyJump2.Play();
                    break;
                case 2:
                    happyJump3.Play();
                    break;
            }
        }

        public void PlayerExplosion()
        {
            playerExplosion.Play();
        }

    }
}
