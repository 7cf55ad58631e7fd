/*
 * Owns the profile's single StatusInfo. It loads it from storage under the "Status" key in
 * Initialize and always writes the whole object back. The scroll, last-opened and toggle members
 * change the status and save at once. SetActivityStars can defer saving so bulk updates are
 * written once. The status is null until Initialize runs, and only the public SaveStatus() checks
 * for that.
 */
using UnityEngine;
using TalreLin.AccountServices.Utilities;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Hub.Navigation;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.Core.Progression
{
	public class StatusManager : IInitializable
	{
		private readonly IFullDataStorage dataStorage;
		/// <summary>
		/// The storage key under which the whole StatusInfo is written and read.
		/// </summary>
		public const string storageKey = "Status";

		public event StatusInfoDelegate onStarsChanged;
		public event StatusInfoDelegate onStarsChangedAndSaved;
		public event StatusInfoDelegate onStarsLoaded;

		private StatusInfo status;

		public StatusInfo Status => status;

		public StatusManager([Inject(Id = "Profile")] IFullDataStorage dataStorage)
		{
			this.dataStorage = dataStorage;
		}

		public void Initialize()
		{
			// Must run before any member that reads Status, or those members throw on null.
			status = LoadStatus();
		}

		public void Reset()
		{
			// Replaces the object rather than clearing it. Holders of the old StatusInfo keep the
			// old data and its onSessionChanged subscribers.
			SaveStatus(status = new StatusInfo());
		}

		public void SaveStatus()
		{
			if (Status != null)
			{
				SaveStatus(Status);
			}
		}

		private void SaveStatus(StatusInfo status)
		{
			dataStorage.Set(storageKey, status);
		}

		/// <summary>
		/// When the key is missing, a fresh status is saved right away. onStarsLoaded fires before
		/// hubLastScreen is forced to Main, and that reset is written only at the next save.
		/// Handlers must subscribe before Initialize to see the load.
		/// </summary>
		private StatusInfo LoadStatus()
		{
			StatusInfo status;

			if (dataStorage.HasKey(storageKey))
			{
				status = dataStorage.GetSafe<StatusInfo>(storageKey);
			}
			else
			{
				status = new StatusInfo();
				SaveStatus(status);
			}

			onStarsLoaded?.Invoke(status);

			status.hubLastScreen = ScreenType.Main;

			return status;
		}

		// ----------------- LIST SCROLL POINTS -----------------

		public float MainScroll
		{
			get => Status.mainScroll;
			set
			{
				Status.mainScroll = value;
				SaveStatus(Status);
			}
		}

		public float StartedSessionListScroll
		{
			get => Status.startedSessionListScroll;
			set
			{
				Status.startedSessionListScroll = value;
				SaveStatus(Status);
			}
		}

		public float AllSessionListScroll
		{
			get => Status.allSessionListScroll;
			set
			{
				Status.allSessionListScroll = value;
				SaveStatus(Status);
			}
		}

		public float StartedSandboxListScroll
		{
			get => Status.startedSandboxListScroll;
			set
			{
				Status.startedSandboxListScroll = value;
				SaveStatus(Status);
			}
		}

		public float AllSandboxInDefaultConfigListScroll
		{
			get => Status.allSandboxInDefaultConfigListScroll;
			set
			{
				Status.allSandboxInDefaultConfigListScroll = value;
				SaveStatus(Status);
			}
		}

		public float AllUsedQuizInLDListScroll
		{
			get => Status.allUsedQuizInLDListScroll;
			set
			{
				Status.allUsedQuizInLDListScroll = value;
				SaveStatus(Status);
			}
		}

		public float AllBookInDefaultConfigListScroll
		{
			get => Status.allBookInDefaultConfigListScroll;
			set
			{
				Status.allBookInDefaultConfigListScroll = value;
				SaveStatus(Status);
			}
		}

		// ----------------- THEMES & TOOLS VIEWS EXPANSION ---------------------

		public void ToggleTheme(int themeIndex)
		{
			// An unseen theme becomes expanded on its first toggle, after which each toggle flips
			// it. Example: absent, then true, then false.
			if (Status.themeExpansionMap.ContainsKey(themeIndex))
			{
				Status.themeExpansionMap[themeIndex] = !Status.themeExpansionMap[themeIndex];
			}
			else
			{
				Status.themeExpansionMap[themeIndex] = true;
			}

			SaveStatus(Status);
		}

		public void ToggleActivity(string toolKey)
		{
			if (Status.activityExpansionMap.ContainsKey(toolKey))
			{
				Status.activityExpansionMap[toolKey] = !Status.activityExpansionMap[toolKey];
			}
			else
			{
				Status.activityExpansionMap[toolKey] = true;
			}

			SaveStatus(Status);
		}

		public bool GetToggleThemeState(int themeIndex)
		{
			// An absent theme counts as collapsed.
			return Status.themeExpansionMap.ContainsKey(themeIndex) && Status.themeExpansionMap[themeIndex];
		}

		public bool GetToggleActivityState(string toolKey)
		{
			return Status.activityExpansionMap.ContainsKey(toolKey) && Status.activityExpansionMap[toolKey];
		}

		// ----------------- SESSION TO OPEN WHEN COMMING BACK TO SCHOOL APP -----------------

		public int LastOpenedChapterID
		{
			// Reads the field directly. It is the same object as Status, and null before
			// Initialize.
			get => status.lastOpenedChapterID;
			set
			{
				status.lastOpenedChapterID = value;
				SaveStatus(Status);
			}
		}

		public int LastOpenedThemeInChapterID
		{
			get => status.lastOpenedThemeInChapterID;
			set
			{
				status.lastOpenedThemeInChapterID = value;
				SaveStatus(Status);
			}
		}

		public int LastOpenedSessionInThemeID
		{
			get => status.lastOpenedSessionInThemeID;
			set
			{
				status.lastOpenedSessionInThemeID = value;
				SaveStatus(Status);
			}
		}

		// ----------------- ACTIVITY STARS -----------------

		public int GetActivityStars(string activityId)
		{
			// A missing activity gives 0.
			Status.ActivityStarMap.TryGetValue(activityId, out var stars);
			return stars;
		}

		/// <summary>
		/// Overwrites any earlier count and always raises onStarsChanged. With skipSave the change
		/// lives only in memory until a later SaveStatus, and onStarsChangedAndSaved fires only
		/// when a save happens here.
		/// </summary>
		public void SetActivityStars(string _activityFullName, int stars, bool skipSave = false)
		{
			Debug.Log($"===> Stars changed {_activityFullName} {stars} stars");
			Status.ActivityStarMap[_activityFullName] = stars;                                           
			Status.updatedStarAmount = true;
			onStarsChanged?.Invoke(status);

			if (!skipSave)
			{
				SaveStatus();
				onStarsChangedAndSaved?.Invoke(status);
			}
		}
	}
}
