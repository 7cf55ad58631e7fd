/*
 * Runs Wave entities in model order. Each frame the current wave is polled. Once it is over, it is
 * ended, WaveEnd is raised and the next wave is launched. After the last wave the sequence
 * restarts from the first until loops passes are done, or forever with -1. SetCurrentWave does the
 * launching and plays a sound chosen by the wave's entity count.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using System;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
    public class WaveSystem : EntitySystem, IWaveSystem
    {
        [SerializeField]
        private int loops = 1;

        private Action<Wave> waveEnd;
        public Action<Wave> WaveEnd { get => waveEnd; set => waveEnd = value; }

        [Enject(true)]
        private EntityModel<Wave> waves;

        [SerializeField]
        private Transform waveEntityContainer;
        [SerializeField]
        private AudioClip launchWaveClip;
        [SerializeField]
        private AudioClip launchWaveOfOneClip;

        private Wave current;
        private Wave currentOld;

        private int loopCount;
        private bool sequenceDone;

        public override void Start()
        {
            base.Start();
        }

        private void Update()
        {
            // With no current wave, the first one is taken; an empty model leaves it null, and
            // this retries every frame.
            if (current == null)
            {
                SetCurrentWave(GetNextWave());
                return;
            }

            if (current.IsOver() && !sequenceDone)
            {
                current.End();

                // Listeners get the wave after its End call and before the next wave launches.
                WaveEnd?.Invoke(current);

                if (!IsLastWave(current))
                {
                    SetCurrentWave(GetNextWave());
                }
                else
                {
                    // loopCount counts finished passes: with loops 2, the first pass restarts the
                    // sequence and the second sets sequenceDone.
                    loopCount++;
                    // When the final loop is done, current keeps the ended last wave and the
                    // sequence is marked done so End and WaveEnd are not fired again.
                    if (loopCount < loops || loops == -1)
                    {
                        currentOld = null;
                        SetCurrentWave(waves[0]);
                    }
                    else
                        sequenceDone = true;
                    
                }
            }
        }

        public void SetCurrentWave(Wave wave)
        {
            current = wave;

            // Launching only when the wave differs from the previous call keeps a repeated call
            // with the same wave from relaunching it. Looping clears the previous wave first so a
            // one-wave list still relaunches.
            if (current && current != currentOld)
            {
                current.Launch(waveEntityContainer);
                // More than one entity plays launchWaveClip, exactly one plays
                // launchWaveOfOneClip, and none plays nothing.
                if (current.Entities.Count > 1 && launchWaveClip)
                    SoundMgr.PlaySoundOnCam(launchWaveClip, 0.2f);
                else if(current.Entities.Count == 1 && launchWaveOfOneClip)
                    SoundMgr.PlaySoundOnCam(launchWaveOfOneClip,0.4f);
            }
            currentOld = wave;
        }

        public Wave GetNextWave()
        {
            Wave nextWave = null;

            if (current == null)
            {
                nextWave = waves.Count > 0 ? waves[0] : null;
            }

            if (waves.Count > 0)
            {
                // Finds the wave right after current: [A,B,C] with current B gives C. With a
                // non-null current that is last or not in the model, the result stays null.
                for (int i = 1; i < waves.Count; i++)
                {
                    if (waves[i - 1] == current)
                    {
                        nextWave = waves[i];
                    }
                }
            }

            return nextWave;
        }

        public bool IsLastWave(Wave wave)
        {
            return waves.IndexOf(wave) == waves.Count - 1;
        }
    }
}
