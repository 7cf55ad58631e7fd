/*
 * Draws a number fence as a grid of animated laser sprites cloned from laserTemplate under
 * rootRods, and tracks their transforms so a merge can animate them. RefreshView rebuilds the grid
 * and resubscribes to the mergeable's events, while Clear empties both and unsubscribes. Before a
 * manual merge the lasers stretch and collapse in a wave, and when this fence is merged into
 * another, laserClip is passed to SoundMgr.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins;
using UniRx;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceDisplayerLaser : NoomFenceDisplayer
    {
        [SerializeField] private GameObject laserTemplate;
        [SerializeField] private GameObject rootRods;
        [SerializeField] private NoomFenceMerger noomFenceMerger;
        [SerializeField] private NoomFenceMergeable noomFenceMergeable;
        [SerializeField] private AudioClip laserClip;

        private AudioSource laserSoundAudioSource;
        /// <summary>
        /// Emptied every time rootRods is cleared, so it does not keep lasers from an earlier
        /// build.
        /// </summary>
        private List<Transform> createdLasers = new List<Transform>();

        public override void RefreshView(int _value, int _numberBase)
        {
            rootRods.ClearAllChild();
            createdLasers.Clear();
            
            // Removing before adding keeps a single subscription per handler however often
            // RefreshView runs.
            RemoveListeners();
            AddListeners();

            for (int laserCount = -_value, i = 0; i < laserCount; i++)
            {
                var laserGO = CreateVerticalLaser(i);
                // Column is i / _numberBase floored and row is i % _numberBase plus half a unit:
                // with base 10, laser 13 sits at (1, 3.5).
                laserGO.transform.localPosition = new Vector3(Mathf.FloorToInt((float)i / _numberBase), i % _numberBase + 0.5f, 0f);
                createdLasers.Add(laserGO.transform);
            }
        }

        protected GameObject CreateVerticalLaser(int index)
        {
            var laser = Instantiate(laserTemplate);
            laser.name = laser.name + "_" + index.ToString();
            laser.SetActive(true);
            laser.transform.SetParent(rootRods.transform);
            laser.transform.localEulerAngles = new Vector3(0, 0, 90);

            // index / 10 is integer division, so indices 0-9 are sector 1 and 10-19 are sector 2;
            // sectors divisible by 5 (indices 40-49, 90-99) use the fixed animation below.
            int sector = Mathf.FloorToInt(1 + index / 10);
            
            if (sector % 5 != 0)
            {
                // Seeding by sector makes the orientation, frame order and speed the same for
                // every laser in a sector; it also resets the shared UnityEngine.Random state that
                // later draws continue from.
                Random.InitState(sector + 4);
                if (Random.value > 0.5)
                {
                    laser.transform.localEulerAngles = new Vector3(0, 0, 90);
                }
                else
                {
                    laser.transform.localEulerAngles = new Vector3(0, 0, 270);
                }
                
                int[] frames;
                if (Random.value > 0.5)
                {
                    frames = new int[] {0, 4, 5, 6, 1, 3, 2, 1};
                }
                else
                {
                    frames = new int[] {0, 1, 2, 3, 1, 6, 5, 4};
                }

                var newFrames = new int[frames.Length];
                
                // Rotates the sequence by index so lasers in a sector are out of phase: index 12
                // with 8 frames starts at frames[4].
                for (int i = 0; i < frames.Length; i++)
                {
                    newFrames[i] = frames[(i + index) % frames.Length];
                }

                laser.GetComponent<SpriteSheet>().PlayAnim(Random.Range(0.04f, 0.1f), true, newFrames);
            }
            else
            {
                laser.GetComponent<SpriteSheet>().PlayAnim(0.15f, true, new int[] {0, 4, 5, 6, 1, 3, 2, 1});
            }

            return laser;
        }

        protected GameObject CreateHorizontalLaser(int index)
        {
            var laser = Instantiate(laserTemplate);
            laser.name = laser.name + "_" + index.ToString();
            laser.SetActive(true);
            laser.transform.SetParent(rootRods.transform);

            if (Random.value > 0.5f)
            {
                laser.transform.localEulerAngles = new Vector3(0, 0, 180);
            }

            float rnd = Random.Range(0.005f, 0.025f);

            laser.GetComponent<SpriteSheet>().PlayAnim(rnd, true, new int[] {0, 1, 2, 3, 4, 5, 6});

            return laser;
        }

        /// <summary>
        /// Two horizontal lasers at 45 and 135 degrees form an X; the second is moved under the
        /// first with its world transform kept, so the returned laser carries both.
        /// </summary>
        protected GameObject CreateCrossedOutLaser(int index)
        {
            var crossedOutLaser = CreateHorizontalLaser(index);
            crossedOutLaser.transform.localEulerAngles = new Vector3(0f, 0f, 45f);
            crossedOutLaser.transform.localScale = new Vector3(1.2f, 1f, 1f);
            
            var horizontalLaser = CreateHorizontalLaser(index);
            horizontalLaser.transform.localEulerAngles = new Vector3(0f, 0f, 135f);
            horizontalLaser.transform.localScale = new Vector3(1.2f, 1f, 1f);
            horizontalLaser.transform.SetParent(crossedOutLaser.transform);
            
            return crossedOutLaser;
        }

        public override void Clear()
        {
            rootRods.ClearAllChild();
            createdLasers.Clear();
            RemoveListeners();
        }

        private void HandleStartMerge(NoomFenceMergeable targetFence, NoomFenceMergeable megedInFence)
        {
            // Reacts only when this fence is the one merged in, not when it is the target.
            if (noomFenceMergeable == megedInFence)
            {
                laserSoundAudioSource = SoundMgr.PlaySoundOnCam(laserClip, 0.25f, false);
            }
        }

        private void HandleBeforeManualMerge()
        {
            foreach (var laser in createdLasers)
            {
                // Delay grows with height so the lasers fire from bottom to top: a laser at y 3.5
                // waits 0.0875 s.
                float delay = laser.localPosition.y / 40;
                var sequence = DOTween.Sequence();
                sequence.AppendInterval(delay);
                // Stretches Y to 2.2 and then collapses it to 0, taking 0.5 s for each step, while
                // X widens to 1.25 after the same delay.
                sequence.Append(laser.DOScaleY(2.2f, 0.5f).SetEase(Ease.InQuad));
                sequence.Append(laser.DOScaleY(0f, 0.5f).SetEase(Ease.OutQuad));
                laser.DOScaleX(1.25f, 0.5f).SetDelay(delay);
            }
        }
        
        private void AddListeners()
        {
            noomFenceMergeable.mergeStarts += HandleStartMerge;
            noomFenceMergeable.beforeManualMerge += HandleBeforeManualMerge;
        }

        private void RemoveListeners()
        {
            noomFenceMergeable.mergeStarts -= HandleStartMerge;
            noomFenceMergeable.beforeManualMerge -= HandleBeforeManualMerge;
        }

        void Destroy()
        {
            RemoveListeners();
        }
    }
}
