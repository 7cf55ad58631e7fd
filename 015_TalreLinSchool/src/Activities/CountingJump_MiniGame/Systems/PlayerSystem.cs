/*
 * Keeps the player entities in step with the Game entity's playerCount. When that count changes or
 * newGame is set, ResetGame creates players through the factory or destroys the last ones, then
 * schedules ResetSystem.Reset a couple of frames later. A change in the player model's size lays
 * the players out again, and OnReset, reached through ResetSystem, resets each player and
 * repositions it. A static counter assigns ids, which pick each player's color and colorTag.
 */
using System.Collections;
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;
using Zenject;
using TalreLin.School.Activities.CountingJump_MiniGame.View;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlayerSystem : EntitySystem, IResetable
    {
        [Enject(mayBeNull: true)]
        private EntityModel<Game> games;

        [Enject(mayBeNull: true)]
        private EntityModel<Player> players;

        [Inject]
        private Player.Factory playerFactory;

        /// <summary>
        /// Indexed by player id, which CreatePlayer keeps between 0 and 2, so this list and
        /// colorTags each need three entries.
        /// </summary>
        [SerializeField]
        private List<Color> colors;

        [SerializeField]
        private List<string> colorTags;

        [SerializeField]
        private List<Transform> playerContainers;

        [SerializeField]
        private Transform playerContainer;

        /// <summary>
        /// Last seen players.Count; a mismatch triggers ResetPlayerPositions.
        /// </summary>
        private int playerCount = 0;

        /// <summary>
        /// Last applied Game.playerCount.
        /// </summary>
        private int gamePlayerCount = 0;

        /// <summary>
        /// Static, so it is shared across instances; ResetGame decrements it for each deleted
        /// player so those ids are handed out again.
        /// </summary>
        private static int nextId = 0;

        public void Update()
        {
            if (Application.isEditor)
            {
                if (Input.GetKeyUp(KeyCode.P))
                {
                    // Editor-only shortcut: P adds one player with jump range 1 to 10.
                    CreatePlayer(1, 10);
                }
            }

            if (games.entity)
            {
                if(games.entity.playerCount != gamePlayerCount || games.entity.newGame)
                {
                    gamePlayerCount = games.entity.playerCount;
                    // minJump and maxJump are the values last given to SetMinMaxJump, 1 and 10 by
                    // default.
                    ResetGame(gamePlayerCount, minJump, maxJump);
                }
            }

            if(playerCount != players.Count)
            {
                ResetPlayerPositions();
                playerCount = players.Count;
            }
        }

        private void CreatePlayer(int minJump, int maxJump)
        {
            Player p = playerFactory.Create();
            p.transform.SetParent(playerContainer);
            // Ids cycle 1, 2, 0 as nextId goes 1, 2, 3.
            p.id = ++nextId % 3;
            p.name = "Player" + p.id;
            p.color = colors[p.id];
            p.colorTag = colorTags[p.id];
            p.SetMinMaxJump(minJump, maxJump);
        }

        int minJump = 1;
        int maxJump = 10;

        private void ResetGame(int playerCount, int minJump, int maxJump)
        {
            if(playerCount != players.Count)
            {

                if (players.Count > playerCount)
                {
                    var toDelete = new List<Player>();
                    int deleteLength = players.Count - playerCount;
                    // Deletes from the end of the model: with 3 players and a target of 1, indices
                    // 2 and 1 go.
                    for (int i = 0, lastIndex = players.Count - 1; i < deleteLength; i++, lastIndex--)
                    {
                        toDelete.Add(players[lastIndex]);
                        nextId--;
                    }
                    toDelete.ForEach(p => { Destroy(p.gameObject); });
                }
                else if (players.Count < playerCount)
                {
                    int createLength = playerCount - players.Count;
                    for (int i = 0; i < createLength; i++)
                    {
                        CreatePlayer(minJump, maxJump);
                    }
                }
            }
            // Runs even when the count already matched, as on newGame with the same count.
            StartCoroutine(ResetDeferred());
        }

        public IEnumerator ResetDeferred()
        {
            yield return new WaitForEndOfFrame();
            // Two frame ends pass so the created and destroyed players have taken effect before
            // every IResetable is reset.
            yield return new WaitForEndOfFrame();
            GetSystem<ResetSystem>().Reset();
        }

        /// <summary>
        /// Reset players positions according to the current players count.
        /// </summary>
        public void ResetPlayerPositions()
        {
            // Only counts 1 to 3 are laid out; other counts leave positions untouched. Each
            // further player sits 0.1 further along z.
            switch (players.Count)
            {
                case 1:
                    players.entity.transform.localPosition = new Vector3(0,0,0);
                    break;
                case 2:
                    players[0].transform.localPosition = new Vector3(-2,0,0);
                    players[1].transform.localPosition = new Vector3(2, 0, 0.1f);
                    break;
                case 3:
                    players[0].transform.localPosition = new Vector3(-2.5f, 0, 0);
                    players[1].transform.localPosition = new Vector3(0,0,0.1f);
                    players[2].transform.localPosition = new Vector3(2.5f, 0, 0.2f);
                    break;
            }
        }

        public void OnReset()
        {
            // Called through ResetSystem, since this class is an IResetable.
            players.ForEach(p => { p.Reset(); });
            ResetPlayerPositions();
        }

        public void SetMinMaxJump(int min, int max)
        {
            this.minJump = min;
            this.maxJump = max;
        }

        public Player GetPlayer(int which)
        {
            return players[which];
        }
    }
}
