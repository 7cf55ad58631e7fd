/*
 * Moves players between numbered platforms in the parent's local space. Each Update looks across
 * all platforms for the one numbered number + numberChoice and, if it is visible and the player is
 * idle, starts a jump; with no such platform the player falls out of the game. In the editor,
 * number keys set numberChoice first, so keyboard tests take the same path. playerMovingMap,
 * filled by the model's add event, blocks new jumps while a coroutine runs, and playerCoroutineMap
 * keeps that coroutine so it can be stopped when the player is removed. GetGreaterNext serves both
 * the debug keys and the fall target.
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
    public class PlayerMovementSystem : EntitySystem, IResumable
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


        public override void Start()
        {
            base.Start();

            players.OnEntityAdded += OnPlayerAdded;
            players.OnEntityRemoved += OnPlayerRemoved;
        }

        public void Update()
        {
            // Runs before UpdateMovement so a key press is acted on in the same frame.
            if (Application.isEditor)
            {
                UpdateDebugMovement();
            }

            UpdateMovement();
        }

        private void UpdateDebugMovement()
        {
            // Keys map by player order: with two players, keys 1 and 2 pick each player's correct
            // next number, and 3 and 4 pick one less.
            int i = 1;
            foreach (var player in players)
            {
                if (Input.GetKeyUp(i.ToString()))
                {
                    Platform pForward = GetGreaterNext(player.number);
                    if (pForward)
                    {
                        // Correct choice is the gap to the next higher platform, e.g. 5 to 7 gives
                        // 2.
                        player.numberChoice = (pForward.number - player.number);
                    }
                }
                if (Input.GetKeyUp((i + players.Count).ToString()))
                {
                    Platform pForward = GetGreaterNext(player.number);
                    if (pForward)
                    {
                        // One short of that platform: 5 to 6, and since 7 is the smallest number
                        // above 5 no platform 6 exists, so the player falls.
                        player.numberChoice = (pForward.number - 1 - player.number);
                    }
                }
                i++;
            }
        }

        private void UpdateMovement()
        {
            foreach(var player in players)
            {
                //Leave if the player doesnt want to move.
                if (player.numberChoice == 0 || player.suicide || player.dead) continue;

                //Find platforms that match the desired player's number.
                Platform pForward = platforms.Find(p => p.number == (player.number + player.numberChoice));

                // Find searches every platform with no distance limit and takes the first match.
                if (pForward)
                {
                    // A match that is not visible, or one found mid-jump, does nothing, and the
                    // choice is still cleared below.
                    if (pForward.IsVisible() && !IsPlayerMoving(player))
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
                player.numberChoice = 0;
            }
        }

        private void OnPlayerAdded(Player entity)
        {
            playerMovingMap[entity] = false;
        }

        private void OnPlayerRemoved(Player entity)
        {
            playerMovingMap.Remove(entity);
            // Stops the stored coroutine if one was ever started; the entry stays in the map.
            if(playerCoroutineMap.ContainsKey(entity))
                StopCoroutine(playerCoroutineMap[entity]);
        }

        public bool IsPlayerMoving(Player player)
        {
            return playerMovingMap[player];
        }

        private void StartMovement(Player player, Platform platform)
        {
            playerCoroutineMap[player] = StartCoroutine(Move(player, platform));
            SoundMgr.PlaySoundOnCam("Sound/" + (player.id == 1 ? "boing29" : "doing"), 0.4f);
        }

        private IEnumerator Move(Player player, Platform platform)
        {
            var origin = player.transform.localPosition;
            // The platform pivot's world position is converted into the player's parent space so
            // it can be compared with localPosition.
            var target = player.transform.parent.InverseTransformPoint(platform.Pivot.transform.position);
            var pCount = players.FindAll(p => (p.number == platform.number)).Count;
            // Counted before player.number changes, so one player already on the platform shifts
            // the target 0.5 right.
            target.x += (0.5f * pCount);
            target.z -= player.id * 0.1f;
            player.number = platform.number;

            var distance = Vector3.Distance(origin, target);
            // 0.03 s per unit: a 10-unit jump takes 0.3 s, and the jump animation 0.225 s.
            var duration = distance * 0.03f;

            playerMovingMap[player] = true;
            player.StartJump(duration * 0.75f);
            if(UnityEngine.Random.Range(0f, 1f) < 0.3f){
                GetSystem<MusicSystem>().Happy();
            }
            yield return new WaitUntil(() => { return player.IsJumpReady; });
            // After the tween, numberOver equals number, which is what ScoreSystem scores on.
            yield return StartCoroutine(AnimationUtils.Move(player.transform, origin, target, duration, Ease.Linear, Ease.SineOut, false));

            player.numberOver = player.number;
            playerMovingMap[player] = false;
        }

        private void StartSuicide(Player player)
        {
            // Set at once so Update skips this player from the next frame on.
            player.suicide = true;
            playerCoroutineMap[player] = StartCoroutine(Suicide(player));
            SoundMgr.PlaySoundOnCam("Sound/" + (player.id == 1 ? "boing29" : "doing"), 0.4f);
        }

        /// <summary>
        /// A round trip to the next wrong position of the player.
        /// If the player falls Beyond the ground he falls Down and it's out of the game. 
        /// </summary>
        private IEnumerator Suicide(Player player)
        {
            var origin = player.transform.localPosition;
            // Falls back to the player's own position if no platform has a number above the chosen one.
            var nextPlatform = GetGreaterNext(player.number + player.numberChoice);
            var target = nextPlatform ? nextPlatform.transform.position : player.transform.position;
            // Height comes from the generator for the wrong sum itself. numberChoice is still set
            // here because StartCoroutine runs this body up to its first yield immediately, before
            // Update clears it.
            target.y = GetSystem<PlatformGenerationSystem>().GetPlatformY(player.number + player.numberChoice);
            target.z -= player.id * 0.1f;
            // Offsets are applied in world space and then converted to the parent's space, like
            // Move's target.
            target = player.transform.parent.InverseTransformPoint(target);
            // Must follow the height lookup, which still needs the old number; -1 marks the player
            // as out of the game.
            player.number = -1;

            var distance = Vector3.Distance(origin, target);
            playerMovingMap[player] = true;

            //This movement is incorrect but it does the job.
            yield return StartCoroutine(AnimationUtils.Move(player.transform, origin, target, distance * 0.05f, Ease.Linear, Ease.SineIn, false));
            player.LookDown(1f);
            yield return new WaitForSeconds(1.3f);
            origin = player.transform.localPosition;
            target = Camera.main.transform.position;
            // Aims one unit below the bottom edge of the camera view, camera y minus
            // orthographicSize, before converting to local space.
            target.y -= (Camera.main.orthographicSize + 1f);
            target = player.transform.parent.InverseTransformPoint(target);
            // x is kept, so the drop goes straight down out of sight.
            target.x = player.transform.localPosition.x;
            distance = Vector3.Distance(origin, target);
            GetSystem<MusicSystem>().Fear2();
            yield return StartCoroutine(AnimationUtils.Move(player.transform, origin, target, distance * 0.02f, Ease.Linear, Ease.Linear, false));
            yield return new WaitForEndOfFrame();
            // Cleared only after the fall; suicide stays set, so Update keeps skipping this
            // player.
            playerMovingMap[player] = false;
        }

        /// <summary>
        /// Obtem a plataforma de maior com o numero mais proximo ao numero do player
        /// </summary>
        private Platform GetGreaterNext(int platformNumber)
        {
            // int.MaxValue makes any larger platform number win the first comparison.
            int closestPlatformNumber = int.MaxValue;
            Platform p = null;

            foreach (var platform in platforms)
            {
                // Keeps the smallest number strictly above platformNumber, and the first one seen
                // on ties. Example: numbers 3, 5, 8 with input 4 give 5; input 8 gives null.
                if (platform.number > platformNumber && closestPlatformNumber > platform.number)
                {
                    closestPlatformNumber = platform.number;
                    p = platform;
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
