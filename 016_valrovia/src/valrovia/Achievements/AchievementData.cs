/*
 * Holds the serializable state of one achievement: its guid and whether it is accomplished and
 * seen.
 */
using System;

namespace VALROVIA.Achievements
{
	[Serializable]
    public struct AchievementData
    {
    	public string guid;
    	public bool accomplished;
    	public bool seen;
	}
}
