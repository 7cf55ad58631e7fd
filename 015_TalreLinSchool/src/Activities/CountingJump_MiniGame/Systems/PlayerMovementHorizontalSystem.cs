/*
 * Drives jumps along a horizontal row of platforms. Each Update reads a player's numberChoice and
 * looks for the platform numbered number + numberChoice, starting at currentPlatform and going at
 * most maxDistanceHorizontal platforms further. If it finds one, it starts a jump coroutine to it;
 * if not, it starts a fall out of the game. Two dictionaries hold the shared state:
 * playerMovingMap is filled by the model's add event and checked before every move, and
 * playerCoroutineMap keeps the running coroutine so removal can stop it. Reaching the last
 * platform sets isFinished, which stops all further Update work.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlayerMovementHorizontalSystem : EntitySystem, IResumable
    {
        [Enject(mayBeNull: true)]
        private EntityModel<Player> players;

        [Enject(mayBeNull: true)]
        private EntityModel<Platform> platforms;

        /// <summary>
        /// This dictionary maps which players are moving.
        /// </summary>
        private readonly Dictionary<Player, bool> playerMovingMap = new Dictionary<Player, bool>();

        /// <summary>
        /// This dictionary maps which player is running which coroutine.
        /// </summary>
        private readonly Dictionary<Player, Coroutine> playerCoroutineMap = new Dictionary<Player, Coroutine>();

        public bool isHorizontalGame = false;

        public bool isFinished = false;

        /// <summary>
        /// Size of the search window past currentPlatform: with 3 and currentPlatform 2, indices 2
        /// to 5 are checked, clipped to platforms.Count.
        /// </summary>
        public int maxDistanceHorizontal = 3;

        public override void Start()
        {
            base.Start();

            players.OnEntityAdded += OnPlayerAdded;
            players.OnEntityRemoved += OnPlayerRemoved;
            isFinished = false;
        }

        public void Update()
        {
            // Once any player has matched the last platform, no player's choice is processed
            // anymore.
            if (isFinished) { return; }

            foreach (var player in players)
            {
                //Leave if the player doesnt want to move.
                if (player.numberChoice == 0 || player.suicide || player.dead) continue;
                Platform pForward = null;

                int currentPlatformIndex = player.currentPlatform;
                // The scan starts at the current index, so the platform under the player also
                // counts, and the first match wins.
                for (int i = currentPlatformIndex; i <= (currentPlatformIndex + maxDistanceHorizontal) && i < platforms.Count; i++)
                {
                    if(platforms[i].number == (player.number+player.numberChoice))
                    {
                        pForward = platforms[i];
                        // currentPlatform advances only when no jump is running, so a choice made
                        // mid-jump leaves the index where it was.
                        if (!IsPlayerMoving(player))
                        {
                            player.currentPlatform = i;
                            if (i == platforms.Count - 1)
                            {
                                // Matching the last platform ends the round for every player; the
                                // jump to it is still started below.
                                isFinished = true;
                            }
                        }
                        break;
                    }
                }          

                // Platform is tested as a bool here, which is how this checks whether the scan
                // found a match.
                if (pForward)
                {
                    // A match found while a jump is still running is dropped, because numberChoice
                    // is cleared below either way.
                    if (!IsPlayerMoving(player))
                    {
                        //The player found a new number and wants to move.
                        StartMovement(player, pForward);
                    }
                }
                else
                {
                    //Player wants out of the game.
                    StartSuicide(player);
                }
                // Cleared every frame so each choice is handled once; a choice with no platform in
                // the window starts the fall even while a jump is running.
                player.numberChoice = 0;
            }
        }

        private void OnPlayerAdded(Player entity)
        {
            // Registers every new player as idle; IsPlayerMoving relies on this entry existing.
            playerMovingMap[entity] = false;
        }

        private void OnPlayerRemoved(Player entity)
        {
            playerMovingMap.Remove(entity);
            // Stops the latest stored jump or fall of a removed player; the entry itself stays in
            // playerCoroutineMap.
            if (playerCoroutineMap.ContainsKey(entity) && playerCoroutineMap[entity] != null)
                StopCoroutine(playerCoroutineMap[entity]);
        }

        public bool IsPlayerMoving(Player player)
        {
            // Uses the dictionary indexer, so a player never passed to OnPlayerAdded throws
            // KeyNotFoundException.
            return playerMovingMap[player];
        }

        private void StartMovement(Player player, Platform platform)
        {
            // The new handle replaces any earlier one for this player, so only the latest
            // coroutine can be stopped on removal.
            playerCoroutineMap[player] = StartCoroutine(Move(player, platform));
            SoundMgr.PlaySoundOnCam("Sound/" + (player.id == 1 ? "boing29" : "doing"), 0.4f);
        }

        private IEnumerator Move(Player player, Platform platform)
        {
            var origin = player.transform.position;
            var target = platform.Pivot.transform.position;
            // Counted before player.number changes, so the jumping player is left out: with one
            // player already there the target shifts 0.5 right, with two 1.0, so players stand
            // side by side.
            var pCount = players.FindAll(p => (p.number == platform.number)).Count;
            target.x += (0.5f * pCount);
            // Each id gets its own depth offset, e.g. id 2 moves 0.2 along z, so overlapping
            // players keep a fixed draw order.
            target.z -= player.id * 0.1f;
            // number changes at take-off while numberOver is only set on landing; ScoreSystem
            // scores when the two are equal.
            player.number = platform.number;

            var distance = Vector3.Distance(origin, target);
            // Duration grows with distance: 10 units take 0.3 s, and the jump animation is given
            // 0.225 s of that.
            var duration = distance * 0.03f;

            // Marked moving before the waits, so Update neither starts another jump nor moves
            // currentPlatform meanwhile.
            playerMovingMap[player] = true;
            player.StartJump(duration * 0.75f);
            // About three jumps in ten also trigger the happy music cue.
            if(UnityEngine.Random.Range(0f, 1f) < 0.3f){
                GetSystem<MusicSystem>().Happy();
            }
            // The position tween starts only after the player reports IsJumpReady from StartJump.
            yield return new WaitUntil(() => { return player.IsJumpReady; });
            yield return StartCoroutine(StartMovementCoroutine(player.transform, origin, target, duration));

            player.numberOver = player.number;
            playerMovingMap[player] = false;
        }

        private IEnumerator StartMovementCoroutine(Transform _object, Vector3 origin, Vector3 target, float duration)
        {
            var moveEnd = Ease.SineOut;
            // A target lower than the start ends with ExpoIn, speeding up like a fall; otherwise
            // SineOut slows into the landing.
            if (target.y < origin.y)
            {
                moveEnd = Ease.ExpoIn;
            }
            // Returns the AnimationUtils enumerator without starting it; callers run it with
            // StartCoroutine and wait on it.
            return AnimationUtils.Move(_object, origin, target, duration, Ease.Linear, moveEnd, true);
        }


        private void StartSuicide(Player player)
        {
            // Set at once so Update skips this player from the next frame on.
            player.suicide = true;
            playerCoroutineMap[player] = StartCoroutine(SuicideHorizontal(player));
            SoundMgr.PlaySoundOnCam("Sound/" + (player.id == 1 ? "boing29" : "doing"), 0.4f);
        }

        /// <summary>
        /// A round trip to the closest wrong position of the player.
        /// If the player falls Beyond the ground he falls Down and it's out of the game. 
        /// </summary>
        private IEnumerator SuicideHorizontal(Player player)
        {
            var origin = player.transform.position;
            Platform target = null;
            
            target = GetCLosestToErrorHorizontal(player);

            // Starts from the pivot of the platform nearest to the wrong sum and then shifts
            // vertically by how far the sum is from that platform's number.
            var moving = target.Pivot.transform.position;
            var diffNum = player.number + player.numberChoice - target.number;
            // StartCoroutine runs this body up to its first yield at once, so numberChoice is read
            // here before Update clears it. Example: number 4, choice 3, nearest platform 6 gives
            // diffNum 4 + 3 - 6 = 1, one platformDistanceYPerUnit above platform 6.
            moving.y += (diffNum * GetSystem<PlatformGenerationHorizontalSystem>().platformDistanceYPerUnit);
            moving.z -= player.id * 0.1f;

            // Must come after diffNum, which still needs the old number; -1 marks the player as
            // out of the row.
            player.number = -1;

            var distance = Vector3.Distance(origin, moving);
            playerMovingMap[player] = true;

            // The jump toward the wrong spot uses 0.05 s per unit, slower than a normal jump's
            // 0.03.
            yield return StartCoroutine(StartMovementCoroutine(player.transform, origin, moving, distance * 0.05f));
            player.LookDown(1f);
            yield return new WaitForSeconds(1.3f);
            origin = player.transform.position;
            moving = player.transform.position;
            // orthographicSize is half the view height, so this drops the player a full screen
            // height plus one unit straight down.
            moving.y -= (Camera.main.orthographicSize * 2f + 1f);
            moving.x = player.transform.position.x;
            distance = Vector3.Distance(origin, moving);
            GetSystem<MusicSystem>().Fear2();
            yield return StartCoroutine(StartMovementCoroutine(player.transform, origin, moving, distance * 0.02f));
            yield return new WaitForEndOfFrame();
            // Cleared only after the fall; suicide stays set, so Update keeps skipping this
            // player.
            playerMovingMap[player] = false;
        }

        /// <summary>
        /// Obtem a plataforma com o numero mais proximo ao numero escolhido pelo player
        /// </summary>
        private Platform GetCLosestToErrorHorizontal(Player player)
        {
            // The search starts at the player's current platform.
            int currentPlatformIndex = player.currentPlatform;
            int sum = player.number + player.numberChoice;
            Platform p = platforms[currentPlatformIndex];
            // distance starts at the absolute numberChoice with the current platform as fallback,
            // so another platform is chosen only if its number is strictly closer to the sum.
            int distance = Math.Abs(sum - player.number);
            for (int i = currentPlatformIndex; i <= (currentPlatformIndex + maxDistanceHorizontal) && i < platforms.Count; i++)
            {
                int pDistance = Math.Abs(platforms[i].number - sum);
                // Strict < keeps the earliest platform on ties. Example: number 4, choice 3,
                // window numbers 4, 6, 9: start distance 3, 4 gives 3, 6 gives 1 and wins, 9 gives
                // 2, so 6 is returned.
                if(pDistance < distance)
                {
                    p = platforms[i];
                    distance = pDistance;
                }
            }
            return p;
        }

        public void OnPause()
        {
            // Disabling the component stops Unity calling Update; coroutines already started keep
            // running.
            enabled = false;
        }

        public void OnResume()
        {
            enabled = true;
        }
    }
}
