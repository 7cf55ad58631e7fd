/*
 * Sets the current Wave and reports its end through a settable callback that carries a Wave.
 */
using System;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
    public interface IWaveSystem
    {
        Action<Wave> WaveEnd { get; set; }
        void SetCurrentWave(Wave wave);
    }
}
