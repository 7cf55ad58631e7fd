/*
 * Keeps one flag on a platform and one on a player. When the highest score changes, it asks the
 * platform generator for a mandatory platform with that number and flags that platform once it is
 * added. When a player's numberOver reaches the flagged platform's number, or beats the current
 * holder, a victory sound plays and the flag moves from the platform to that player. Add and
 * remove events, subscribed in Start, drop flags from entities that leave.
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
    public class FlagSystem : EntitySystem, IResetable
    {
        [Enject(true)] EntityModel<Platform> platforms;
        [Enject(true)] EntityModel<Player> players;
        [Enject(true)] EntityModel<Score> scores;

        /// <summary>
        /// Stays -1 until the first score is seen, so the first change removes mandatory platform
        /// -1 before adding the new one.
        /// </summary>
        int scoreMax = -1;
        PlatformGenerationSystem platformGenerationSystem;

        Platform flagPlatform;
        Player flagPlayer;

        public override void Start()
        {
            base.Start();

            platforms.OnEntityAdded += OnPlatformAdded;
            platforms.OnEntityRemoved += OnPlatformRemoved;
            players.OnEntityAdded += OnPlayerAdded;
            players.OnEntityRemoved += OnPlayerRemoved;
            platformGenerationSystem = GetSystem<PlatformGenerationSystem>();
        }

        public void Update()
        {
            UpdateFlagPlatform();
            UpdateFlagPlayer();
        }

        private void UpdateFlagPlayer()
        {
            if (players.Count > 0)
            {
                // isTie stays true only when every player has the same numberOver; in that case a
                // random player is picked each frame.
                Player playerWithMaxNumberOver = players[0];
                bool isTie = true;
                foreach (Player player in players)
                {
                    if (player.numberOver != playerWithMaxNumberOver.numberOver)
                        isTie = false;
                    if (player.numberOver > playerWithMaxNumberOver.numberOver)
                        playerWithMaxNumberOver = player;
                }

                if (isTie)
                    playerWithMaxNumberOver = players[Random.Range(0, players.Count)];

                // && binds tighter than ||. Example: with flag platform 12, a player at 12 takes
                // the flag. On a tie the second branch cannot fire, because it needs strictly more
                // than the current holder.
                if (flagPlatform && playerWithMaxNumberOver.numberOver >= flagPlatform.number ||
                    flagPlayer && playerWithMaxNumberOver != flagPlayer && playerWithMaxNumberOver.numberOver > flagPlayer.numberOver)
                {
                    SoundMgr.PlaySoundOnCam("Sounds/victory", 0.4f);
                    SetFlagPlayer(playerWithMaxNumberOver);
                    SetFlagPlatform(null);
                }
            }
        }
        private void UpdateFlagPlatform()
        {
            int highestScore = 0;
            // With no scores, nothing changes.
            if (scores.Count > 0)
            {
                highestScore = scores.Max(s => s.Value);
                if (highestScore != scoreMax)
                {
                    if (platformGenerationSystem)
                    {
                        platformGenerationSystem.RemoveMandatoryPlatform(scoreMax);
                        platformGenerationSystem.AddMandatoryPlatform(highestScore);
                    }
                    scoreMax = highestScore;
                }
            }
        }

        private void OnPlatformAdded(Platform platform)
        {
            // Only platforms added after scoreMax changes are flagged here; a platform that
            // already exists with that number is not.
            if (platform.number == scoreMax) SetFlagPlatform(platform);
        }

        private void OnPlatformRemoved(Platform entity)
        {
            if (entity == flagPlatform) SetFlagPlatform(null);
        }

        private void OnPlayerRemoved(Player entity)
        {
            if (entity == flagPlayer) SetFlagPlayer(null);
        }
        private void OnPlayerAdded(Player entity)
        {
            
        }

        public void OnReset()
        {
            SetFlagPlatform(null);
            // Only with more than one player are scores set to zero and scoreMax taken from the
            // first platform, which must exist; a single player keeps the old target.
            if (players.Count > 1)
            {
                scoreMax = platforms[0].number;
                scores.ForEach(s => s.Value = 0);
            }

            Platform platform = platforms.Find(p => p.number == scoreMax);
            if (platform) SetFlagPlatform(platform);
            SetFlagPlayer(null);
        }

        private void SetFlagPlatform(Platform platform)
        {
            // Clears the old holder first, so at most one platform is flagged; passing null just
            // clears the flag.
            if (flagPlatform) flagPlatform.flag = false;
            flagPlatform = platform;
            if (flagPlatform) flagPlatform.flag = true;
        }

        private void SetFlagPlayer(Player player)
        {
            if (flagPlayer) flagPlayer.flag = false;
            flagPlayer = player;
            if (flagPlayer) flagPlayer.flag = true;
        }
    }
}
