/*
 * Manages a collection of achievements: adding, removing, checking and clearing them, loading them
 * from resource strings, and evaluating, achieving or refreshing one at a time. Four events report
 * an achievement accomplished, added, removed or refreshed, and LoadAndAdd pairs Load with Add.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.Achievements
{
	public interface IAchievementManager : IDisposable
	{
		event AchievementEventHandler onAchievementAccomplished;
		event AchievementEventHandler onAchievementAdded;
		event AchievementEventHandler onAchievementRemoved;
		event AchievementEventHandler onAchievementRefreshed;

		IEnumerable<IAchievement> Achievements	{ get; }

		void Achieve(IAchievement achievement);
		bool Evaluate(IAchievement achievement);
		void Refresh(IAchievement achievement);
		void Add(IAchievement achievement);
		void Remove(IAchievement achievement);
		bool Contains(IAchievement achievement);
		void Clear();
		IAchievement Load(string achievementResource);
		IAchievement LoadAndAdd(string achievementResource);
	}
}
