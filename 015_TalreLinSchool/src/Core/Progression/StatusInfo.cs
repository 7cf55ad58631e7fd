/*
 * Per-profile navigation and progress state. It holds the launched session and activity, stars per
 * activity keyed by fully qualified name, theme and activity expansion flags, list scroll
 * positions, and the last opened chapter, theme and session indices. Unity's serializer does not
 * store dictionaries, so OnBeforeSerialize copies each map into a list of key/value pairs and
 * OnAfterDeserialize rebuilds the maps from those lists. The System.Runtime.Serialization hooks
 * run the same code. The open and close methods allow only one activity at a time and require a
 * launched session for tracked activities, except when coming from the started sandbox list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Hub.Navigation;
using UnityEngine;

namespace TalreLin.School.Core.Progression
{
	[Serializable]
	public class StatusInfo : ISerializationCallbackReceiver, IEquatable<StatusInfo>
	{
		/// <summary>
		/// Keyed by theme index, where true means expanded. It is stored through
		/// themeExpansionKeyValuePairs.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public Dictionary<int, bool> themeExpansionMap = new Dictionary<int, bool>();
		[SerializeField] private List<KeyValueIntBool> themeExpansionKeyValuePairs;
		/// <summary>
		/// Keyed by tool key, where true means expanded. It is stored through
		/// activityExpandedKeyValuePairs.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public Dictionary<string, bool> activityExpansionMap = new Dictionary<string, bool>();
		[SerializeField] private List<KeyValueStringBool> activityExpandedKeyValuePairs;
		/// <summary>
		/// Holds session names. UnlockSessionWithDigicode adds a name only if it is absent.
		/// </summary>
		public List<string> sessionsUnlockedWithDigicode = new List<string>();
		/// <summary>
		/// A serialized copy of ActivityStarMap, refilled before each serialization.
		/// </summary>
		[SerializeField] private List<KeyValueStringInt> activityStarMapKeyValuePairs;

		/// <summary>
		/// The list fields use the concrete subclasses below rather than this generic type
		/// directly.
		/// </summary>
		[Serializable]
		private class KeyValuePair<Key, Value>
		{
			public Key key;
			public Value value;
		}

		[Serializable]
		private class KeyValueStringInt : KeyValuePair<string, int>
		{
		}

		[Serializable]
		private class KeyValueStringBool : KeyValuePair<string, bool>
		{
		}

		[Serializable]
		private class KeyValueUintBool : KeyValuePair<uint, bool>
		{
		}

		[Serializable]
		private class KeyValueIntBool : KeyValuePair<int, bool>
		{
		}

		/// <summary>
		/// ProgressionGenerator increments this once per generation run. Equals and GetHashCode
		/// ignore it.
		/// </summary>
		public int version;
		public ScreenType hubLastScreen;
		/// <summary>
		/// -1 is the default.
		/// </summary>
		public int stickerZoneCurrentDesktop = -1;
		public bool updatedStarAmount = true;
		public bool firstLaunch = true;
		public FromPath path;

		public delegate void StatusSessionEvent(ISessionInfo session);

		public float mainScroll;
		public float startedSessionListScroll = 1;
		public float allSessionListScroll = 1;
		public float startedSandboxListScroll = 1;
		public float allSandboxInDefaultConfigListScroll = 1;
		public float allUsedQuizInLDListScroll = 1;
		public float allBookInDefaultConfigListScroll = 1;

		public int lastOpenedChapterID;
		public int lastOpenedThemeInChapterID;
		public int lastOpenedSessionInThemeID;

		public bool launchedOneQuiz;
		public bool launchedOneSandbox;

		public event StatusSessionEvent onSessionChanged;

		/// <summary>
		/// Sums every entry in the map, including activities outside any session and
		/// tracking-disabled ones.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public int ActivityStarCount => ActivityStarMap.Values.Sum();

		/// <summary>
		/// Counts entries with at least one star.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public int ActivityCompleteCount => ActivityStarMap.Values.Count(stars => stars >= 1);

		[Newtonsoft.Json.JsonIgnore]
		public IActivityInfo CurrentActivity { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public Dictionary<string, int> ActivityStarMap { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public bool InActivity => CurrentActivity != null;

		[Newtonsoft.Json.JsonIgnore]
		public bool InSession => LaunchedSession != null;

		[Newtonsoft.Json.JsonIgnore]
		public ISessionInfo LaunchedSession { get; private set; }

		/// <summary>
		/// Counts completed activities, not stars. It skips tracking-disabled activities and treats
		/// a missing entry as 0. Example: tracked activities with 2 stars, 0 stars and no entry
		/// give 1. It throws when no session is launched.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public int CurrentSessionStarSum
		{
			get
			{
				if (LaunchedSession == null)
				{
					throw new InvalidOperationException("No current session");
				}

				var completedCount = 0;
				foreach (var activityInfo in LaunchedSession.Activities)
				{
					if (!activityInfo.TrackingDisabled)
					{
						ActivityStarMap.TryGetValue(activityInfo.FullyQualifiedName(), out var starCount);

						if (starCount >= 1)
						{
							completedCount++;
						}
					}
				}

				return completedCount;
			}
		}

		/// <summary>
		/// Starts with an empty star map.
		/// </summary>
		public StatusInfo() : this(new Dictionary<string, int>())
		{
		}

		/// <summary>
		/// Records which list the user came from. OpenActivity accepts StartedSandboxList without a
		/// session, and LikeOldPath is its default.
		/// </summary>
		public enum FromPath
		{
			Main,
			StartedSessionList,
			StartedSandboxList,
			AllSandboxInDefaultConfigList,
			AllUsedQuizzesInLDList,
			AllSessionList,
			AllBookInDefaultConfigList,
			Report,
			LikeOldPath
		}

		/// <summary>
		/// Stores the given dictionary itself, so later changes through either reference are
		/// shared.
		/// </summary>
		public StatusInfo(Dictionary<string, int> activityStarMap)
		{
			ActivityStarMap = activityStarMap;
		}

		/// <summary>
		/// Copies only the star map reference, the launched session, its indices and the current
		/// activity. Expansion maps, scrolls and flags keep their defaults. It throws if the source
		/// has no launched session, because it reads LaunchedSession.Theme.
		/// </summary>
		public StatusInfo(StatusInfo source)
		{
			ActivityStarMap = source.ActivityStarMap;

			LaunchedSession = source.LaunchedSession;
			lastOpenedChapterID = LaunchedSession.Theme.Chapter.Index;
			lastOpenedThemeInChapterID = LaunchedSession.Theme.Index;
			lastOpenedSessionInThemeID = LaunchedSession.GetIndex();

			CurrentActivity = source.CurrentActivity;
		}

		/// <summary>
		/// Indices and path are updated on every call, even for the same session. onSessionChanged
		/// fires only when the session reference differs. A null session throws when session.Theme
		/// is read.
		/// </summary>
		public void OpenSession(ISessionInfo session, FromPath path)
		{
			var sessionHasChanged = !ReferenceEquals(LaunchedSession, session);
			LaunchedSession = session;

			lastOpenedChapterID = session.Theme.Chapter.Index;
			lastOpenedThemeInChapterID = session.Theme.Index;
			lastOpenedSessionInThemeID = session.Index;
			this.path = path;

			if (sessionHasChanged)
			{
				onSessionChanged?.Invoke(LaunchedSession);
			}
		}

		/// <summary>
		/// Closes the activity first. The event fires with null only if a session was open.
		/// </summary>
		public void CloseSession()
		{
			var sessionHasChanged = LaunchedSession != null;

			CloseActivity();
			LaunchedSession = null;

			if (sessionHasChanged)
			{
				onSessionChanged?.Invoke(LaunchedSession);
			}
		}

		/// <summary>
		/// Throws if an activity is already open. A tracked activity also needs a launched session
		/// unless fromPath is StartedSandboxList, while a tracking-disabled activity can open with
		/// no session.
		/// </summary>
		public void OpenActivity(IActivityInfo activity, FromPath fromPath = FromPath.LikeOldPath)
		{
			if (InActivity)
			{
				throw new InvalidOperationException(
					$"Trying to launch {activity.FullyQualifiedName()} But {CurrentActivity.FullyQualifiedName()} is already launched.");
			}

			if (!activity.TrackingDisabled && LaunchedSession == null &&
			    fromPath != FromPath.StartedSandboxList)
			{
				throw new InvalidOperationException("No current session while accessing activity: " +
				                                    activity + " path: " + fromPath);
			}

			CurrentActivity = activity;
		}

		/// <summary>
		/// Skips both checks in OpenActivity and replaces any open activity.
		/// </summary>
		public void OpenForceActivity(IActivityInfo activityInfo)
		{
			CurrentActivity = activityInfo;
		}

		public void CloseActivity()
		{
			CurrentActivity = null;
		}

		public bool GetActivityComplete(IActivityInfo activityInfo)
		{
			var stars = GetActivityStars(activityInfo);
			return stars >= 1;
		}

		/// <summary>
		/// Tracking-disabled activities report 0 even if the map has an entry for them, and missing
		/// entries also give 0.
		/// </summary>
		public int GetActivityStars(IActivityInfo activityInfo)
		{
			var starCount = 0;

			if (!activityInfo.TrackingDisabled)
			{
				ActivityStarMap.TryGetValue(activityInfo.FullyQualifiedName(), out starCount);
			}

			return starCount;
		}

		/// <summary>
		/// Unlocks are keyed by session name, so sessions that share a name share the unlock.
		/// </summary>
		public void UnlockSessionWithDigicode(ISessionInfo session)
		{
			if (!WasSessionUnlockedWithDigicode(session))
			{
				sessionsUnlockedWithDigicode.Add(session.Name);
			}
		}

		public bool WasSessionUnlockedWithDigicode(ISessionInfo session)
		{
			return sessionsUnlockedWithDigicode.Contains(session.Name);
		}

		/// <summary>
		/// Each list is created once with the map's size as capacity, then cleared and refilled so
		/// entries removed from a map do not survive.
		/// </summary>
		public void OnBeforeSerialize()
		{
			if (activityStarMapKeyValuePairs == null)
			{
				activityStarMapKeyValuePairs = new List<KeyValueStringInt>(ActivityStarMap.Count);
			}

			activityStarMapKeyValuePairs.Clear();

			foreach (var item in ActivityStarMap)
			{
				activityStarMapKeyValuePairs.Add(new KeyValueStringInt {key = item.Key, value = item.Value});
			}

			if (themeExpansionKeyValuePairs == null)
			{
				themeExpansionKeyValuePairs = new List<KeyValueIntBool>(themeExpansionMap.Count);
			}

			themeExpansionKeyValuePairs.Clear();

			foreach (var item in themeExpansionMap)
			{
				themeExpansionKeyValuePairs.Add(new KeyValueIntBool {key = item.Key, value = item.Value});
			}

			if (activityExpandedKeyValuePairs == null)
			{
				activityExpandedKeyValuePairs = new List<KeyValueStringBool>(activityExpansionMap.Count);
			}

			activityExpandedKeyValuePairs.Clear();

			foreach (var item in activityExpansionMap)
			{
				activityExpandedKeyValuePairs.Add(new KeyValueStringBool {key = item.Key, value = item.Value});
			}
		}

		/// <summary>
		/// Each map is recreated if null and then cleared, so loaded pairs replace existing entries
		/// instead of merging with them. Only the star pair list is emptied afterwards.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (ActivityStarMap == null)
			{
				ActivityStarMap = new Dictionary<string, int>();
			}

			ActivityStarMap.Clear();
			foreach (var item in activityStarMapKeyValuePairs)
			{
				ActivityStarMap[item.key] = item.value;
			}

			activityStarMapKeyValuePairs.Clear();

			if (activityExpansionMap == null)
			{
				activityExpansionMap = new Dictionary<string, bool>();
			}

			activityExpansionMap.Clear();
			foreach (var item in activityExpandedKeyValuePairs)
			{
				activityExpansionMap[item.key] = item.value;
			}

			if (themeExpansionMap == null)
			{
				themeExpansionMap = new Dictionary<int, bool>();
			}

			themeExpansionMap.Clear();
			foreach (var item in themeExpansionKeyValuePairs)
			{
				themeExpansionMap[item.key] = item.value;
			}
		}

		/// <summary>
		/// Lets JSON and data-contract serializers that honour these attributes run the same
		/// conversion as Unity.
		/// </summary>
		[System.Runtime.Serialization.OnSerializing]
		public void OnBeforeSerialize(System.Runtime.Serialization.StreamingContext context)
		{
			OnBeforeSerialize();
		}

		[System.Runtime.Serialization.OnDeserialized]
		public void OnAfterDeserialize(System.Runtime.Serialization.StreamingContext context)
		{
			OnAfterDeserialize();
		}

		/// <summary>
		/// Compares serialized state only, leaving out version, the launched session and the
		/// current activity. Scroll floats use Mathf.Approximately. Collections use SequenceEqual,
		/// which follows enumeration order, so equal contents enumerated in a different order
		/// compare unequal.
		/// </summary>
		public bool Equals(StatusInfo other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return hubLastScreen == other.hubLastScreen &&
			       stickerZoneCurrentDesktop == other.stickerZoneCurrentDesktop &&
			       updatedStarAmount == other.updatedStarAmount && firstLaunch == other.firstLaunch &&
			       path == other.path && Mathf.Approximately(mainScroll, other.mainScroll) &&
			       Mathf.Approximately(startedSessionListScroll, other.startedSessionListScroll) &&
			       Mathf.Approximately(allSessionListScroll, other.allSessionListScroll) &&
			       Mathf.Approximately(startedSandboxListScroll, other.startedSandboxListScroll) &&
			       Mathf.Approximately(allSandboxInDefaultConfigListScroll,
				       other.allSandboxInDefaultConfigListScroll) &&
			       Mathf.Approximately(allUsedQuizInLDListScroll, other.allUsedQuizInLDListScroll) &&
			       Mathf.Approximately(allBookInDefaultConfigListScroll,
				       other.allBookInDefaultConfigListScroll) &&
			       lastOpenedChapterID == other.lastOpenedChapterID &&
			       lastOpenedThemeInChapterID == other.lastOpenedThemeInChapterID &&
			       lastOpenedSessionInThemeID == other.lastOpenedSessionInThemeID &&
			       launchedOneQuiz == other.launchedOneQuiz && launchedOneSandbox == other.launchedOneSandbox &&
			       themeExpansionMap.SequenceEqual(other.themeExpansionMap) &&
			       activityExpansionMap.SequenceEqual(other.activityExpansionMap) &&
			       sessionsUnlockedWithDigicode.SequenceEqual(other.sessionsUnlockedWithDigicode) &&
			       ActivityStarMap.SequenceEqual(other.ActivityStarMap);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Requires the exact runtime type, so a subclass instance never equals a base
			// instance.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((StatusInfo)obj);
		}

		public override int GetHashCode()
		{
			// Combines fields by multiplying by 397 and XOR-ing, with unchecked letting overflow
			// wrap. Each collection adds its own object hash code.
			unchecked
			{
				var hashCode = (int)hubLastScreen;
				hashCode = (hashCode * 397) ^ stickerZoneCurrentDesktop;
				hashCode = (hashCode * 397) ^ updatedStarAmount.GetHashCode();
				hashCode = (hashCode * 397) ^ firstLaunch.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)path;
				hashCode = (hashCode * 397) ^ mainScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ startedSessionListScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ allSessionListScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ startedSandboxListScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ allSandboxInDefaultConfigListScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ allUsedQuizInLDListScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ allBookInDefaultConfigListScroll.GetHashCode();
				hashCode = (hashCode * 397) ^ lastOpenedChapterID;
				hashCode = (hashCode * 397) ^ lastOpenedThemeInChapterID;
				hashCode = (hashCode * 397) ^ lastOpenedSessionInThemeID;
				hashCode = (hashCode * 397) ^ launchedOneQuiz.GetHashCode();
				hashCode = (hashCode * 397) ^ launchedOneSandbox.GetHashCode();
				hashCode = (hashCode * 397) ^ (themeExpansionMap != null ? themeExpansionMap.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (activityExpansionMap != null ? activityExpansionMap.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^
				           (sessionsUnlockedWithDigicode != null ? sessionsUnlockedWithDigicode.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ActivityStarMap != null ? ActivityStarMap.GetHashCode() : 0);
				return hashCode;
			}
		}
	}
}
