/*
 * Turns a SliceGameLevelData into RodWave objects. It creates one wave per entry through Zenject
 * so the injected fields get filled, passes each wave its data and the shared layout system, and
 * places it under waveContainer.
 */
using TalreLin.School.Activities.SliceNumbers_Quiz.Layout;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
    public class RodWaveSystem : MonoBehaviour
    {
        [Header("Dependencies")]
        [Inject] private IInstantiator instantiator;
        [SerializeField] private LayoutSystem layoutSystem;
        [SerializeField] private RodWave rodWavePrefab;
        [SerializeField] private SliceGameLevelData levelData;


        [SerializeField] private Transform waveContainer;
        /// <summary>
        /// When set, the inspector-assigned level is built in Start. Otherwise a caller must pass a
        /// level to SetLevelData.
        /// </summary>
        [SerializeField] private bool configAtStart = false;
        private void Start()
        {
            if (configAtStart)
            {
                SetLevelData(levelData);
            }
        }

        public void SetLevelData(SliceGameLevelData levelData)
        {
            foreach (RodWaveData waveData in levelData.waves)
            {
                // Zenject instantiation lets the wave's own injected instantiator be filled.
                RodWave wave = instantiator.InstantiatePrefabForComponent<RodWave>(rodWavePrefab);
                wave.SetRodWaveData(waveData);
                wave.SetLayoutSystem(layoutSystem);
                wave.transform.SetParent(waveContainer);
            }
        }
    }
}
