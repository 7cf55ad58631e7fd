/*
 * Keeps each player registered with the ProCamera2D camera while alive, and weights how strongly
 * each one pulls the camera by where it sits on screen. playerCameraMap records which players are
 * current targets, so adds and removes are not repeated. Start subscribes to player add and remove
 * events, which fill and empty the maps; every other method indexes the map and relies on that.
 * Reset removes all targets and re-adds them 0.1 seconds later through Restart, and pausing
 * disables the camera component.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlayerCameraSystem : EntitySystem, IResetable, IResumable
    {
        private readonly Dictionary<Player, bool> playerCameraMap = new Dictionary<Player, bool>();
        private readonly Dictionary<Player, float> playerCameraPercentageMap = new Dictionary<Player, float>();

        [Enject]
        private EntityModel<Player> players;

        [SerializeField]
        private AnimationCurve cameraInfluence;


        ProCamera2DCameraWindow cameraWindow;


        public override void Start()
        {
            base.Start();
            players.OnEntityAdded += OnPlayerAdded;
            players.OnEntityRemoved += OnPlayerRemoved;

            cameraWindow = ProCamera2D.Instance.GetComponent<ProCamera2DCameraWindow>();
        }

        private void OnPlayerAdded(Player player)
        {
            playerCameraMap[player] = false;
            playerCameraPercentageMap[player] = 1;
            AddCameraTarget(player);
        }

        private void OnPlayerRemoved(Player player)
        {
            RemoveCameraTarget(player);
            playerCameraMap.Remove(player);
            playerCameraPercentageMap.Remove(player);
        }

        public void Update()
        {
            // While the model's entity is a target, the window rect y moves about 2.8% of the
            // remaining way to -0.275 each frame, since SmoothStep with t 0.1 yields that
            // fraction.
            if (players.entity && playerCameraMap[players.entity])
            {
                cameraWindow.CameraWindowRect.y = Mathf.SmoothStep(cameraWindow.CameraWindowRect.y, -0.275f, 0.1f);
            }
            foreach (Player player in players)
            {
                // A dead player stays a target when alone, so the camera keeps following in solo
                // play.
                if (player.dead && IsCameraTarget(player) && players.Count > 1)
                {
                    RemoveCameraTarget(player);
                }
                else if (!player.dead && !IsCameraTarget(player))
                {
                    AddCameraTarget(player);
                }
            }

            UpdateCameraInfluences();
        }

        private bool IsCameraTarget(Player player)
        {
            return playerCameraMap[player];
        }

        private void AddCameraTarget(Player player)
        {
            if (!playerCameraMap[player])
            {
                playerCameraMap[player] = true;
                ProCamera2D.Instance.AddCameraTarget(player.transform);
            }
        }

        private void RemoveCameraTarget(Player player)
        {
            if (playerCameraMap[player])
            {
                playerCameraMap[player] = false;
                // object.Equals compares references, so this guard skips only a truly null
                // instance, not a destroyed Unity object.
                if (!object.Equals(ProCamera2D.Instance, null))
                {
                    ProCamera2D.Instance.RemoveCameraTarget(player.transform, 0);
                }
            }
        }

        private void UpdateCameraInfluences()
        {
            float y = Camera.main.transform.position.y;
            float camLow = y - Camera.main.orthographicSize;
            float camHigh = y + Camera.main.orthographicSize;
            foreach (Player player in players)
            {
                // Example: camera y 10 with size 5 spans 5 to 15. A player at y 12 gives 0.7,
                // which the curve maps to an influence; dead players get 0.
                float percentage = (player.transform.position.y - camLow) / (camHigh - camLow);
                percentage = Mathf.Clamp(percentage, 0, 1);
                float influence = player.dead ? 0 : cameraInfluence.Evaluate(percentage);
                ProCamera2D.Instance.AdjustCameraTargetInfluence(player.transform, 1, influence, 0f);
            }

            int activePlayerCount = players.FindAll(p => !p.dead).Count;
            // With exactly one dead among several players, the first live player's influence is
            // forced to 1, overriding its curve value.
            if (players.Count > 1 && players.Count - activePlayerCount == 1)
            {
                Transform playerInf = players.Find(p => !p.dead).transform;
                ProCamera2D.Instance.AdjustCameraTargetInfluence(playerInf, 1f, 1, 0f);
            }
            
            // Solo play always uses full influence, even after death.
            if (players.Count == 1)
            {
                ProCamera2D.Instance.AdjustCameraTargetInfluence(players[0].transform, 1f, 1f, 0f);
            }
        }

        public void OnReset()
        {
            players.ForEach(p =>
            {
                // Flags must be cleared before Restart, or AddCameraTarget would skip every
                // player.
                playerCameraMap[p] = false;
            });
            ProCamera2D.Instance.RemoveAllCameraTargets(0);
            ProCamera2D.Instance.transform.localPosition = new Vector3(0, 0, -10);
            ProCamera2D.Instance.Reset(true, true, true);
            // Invoke calls the method by name, so renaming Restart breaks this delayed call.
            Invoke("Restart", 0.1f);
        }


        public void Restart()
        {
            ProCamera2D.Instance.transform.localPosition = new Vector3(0, 0, -10);
            players.ForEach(p => {
                AddCameraTarget(p);
            });
        }

        public void RemoveAll()
        {
            foreach (Player player in players)
            {
                RemoveCameraTarget(player);
            }
        }

        public void OnPause()
        {
            ProCamera2D.Instance.enabled = false;
        }

        public void OnResume()
        {
            ProCamera2D.Instance.enabled = true;
        }
    }
}
