/*
 * Holds one level of the slice game as an editor-created asset: an ordered list of rod wave
 * descriptions that a wave builder turns into waves.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem;

namespace TalreLin.School.Activities.SliceNumbers_Quiz
{
	[CreateAssetMenu(fileName = "SliceGameLevelData", menuName = "We Want To Create/SliceGame/SliceGameLevelData", order = 1)]
	public class SliceGameLevelData : ScriptableObject
	{
	    [SerializeField] public List<RodWaveData> waves;
	}
}
