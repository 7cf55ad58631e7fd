/*
 * Runs one wave at a time inside a shared entity container and reports when it finishes.
 * SetCurrentWave launches a wave and plays a launch sound, and Update polls the current wave each
 * frame, ending it and raising WaveEnd once IsOver holds.
 */
using System;
using UnityEngine;
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
	public class QuizWaveSystem : MonoBehaviour, IWaveSystem
    {
        public Action<Wave> waveEnd;
        public Action<Wave> WaveEnd { get => waveEnd; set => waveEnd = value; }

        [SerializeField] private Transform waveEntityContainer;
        [SerializeField] private AudioClip launchWaveClip;
        [SerializeField] private AudioClip launchWaveOfOneClip;
        private Wave current;
        private void Update()
        {
            // The check repeats every frame while a wave is set.
            if (current != null && current.IsOver())
            {
                current.End();
                WaveEnd?.Invoke(current);
            }
        }
        public void SetCurrentWave(Wave wave)
        {
            // The previous wave's spawned objects live in the same container, so they are
            // destroyed before the new wave spawns its own.
            if (current != null)
            {
                waveEntityContainer.DestroyChildren();
            }
            current = wave;
            current.Launch(waveEntityContainer);
            // Sound depends on entity count: more than one plays the group clip at volume 0.2,
            // exactly one plays the single clip at 0.4, and zero plays nothing.
            if (current.Entities.Count > 1 && launchWaveClip)
            {
                SoundMgr.PlaySoundOnCam(launchWaveClip, 0.2f);
            }
            else if (current.Entities.Count == 1 && launchWaveOfOneClip)
            {
                SoundMgr.PlaySoundOnCam(launchWaveOfOneClip, 0.4f);
            }
        }
    }
}
