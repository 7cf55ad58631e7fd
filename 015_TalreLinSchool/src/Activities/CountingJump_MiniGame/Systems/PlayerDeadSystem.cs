/*
 * Decides each frame whether players die, and plays the explosion effects once per death. A player
 * is killed by a trigger hit, by falling half a unit below the camera's lower edge, or by standing
 * on a platform number whose platform has exploded. playerDeadMap holds the previous frame's dead
 * flag, so the effects fire only on the change from alive to dead. Start must subscribe before
 * players are added, since Update indexes that map.
 */
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlayerDeadSystem : EntitySystem, IResumable
    {
        private readonly Dictionary<Player, bool> playerDeadMap = new Dictionary<Player, bool>();

        [Enject]
        private EntityModel<Player> players;

        [Enject]
        private EntityModel<Platform> platforms;

        public override void Start()
        {
            base.Start();
            players.OnEntityAdded += OnPlayerAdded;
            players.OnEntityRemoved += OnPlayerRemoved;
        }

        private void OnPlayerRemoved(Player entity)
        {
            playerDeadMap.Remove(entity);
        }

        private void OnPlayerAdded(Player entity)
        {
            playerDeadMap[entity] = entity.dead;
        }

        public void Update()
        {
            foreach (Player player in players)
            {
                if (player.TriggerEnter)
                {
                    KillPlayer(player);
                }
                // player is lower than lower camera limit
                if (player.transform.position.y + 0.5f < Camera.main.transform.position.y - Camera.main.orthographicSize)
                {
                    KillPlayer(player);
                }
                Platform platform = platforms.Find(p => p.number == player.number);
                if (platform && platform.Exploded)
                {
                    KillPlayer(player);
                }

                if (!playerDeadMap[player] && player.dead)
                {
                    player.Explode();
                    GetSystem<MusicSystem>().PlayerExplosion();
                }
                
                playerDeadMap[player] = player.dead;
            }
        }

        private void KillPlayer(Player player)
        {
            // solo, if death`, game is lost
            if (players.Count == 1)
            {
                player.dead = true;
            } 
            // multi, if no player previously died, player died
            else if (players.FindAll(p => p.dead).Count < players.Count - 1) 
            {
                player.dead = true;
            } //else if multi and one player already dead do nothing, player stay alive and wait for victory
        }

        /// <summary>
        /// Disabling the component stops Unity calling Update while paused.
        /// </summary>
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
