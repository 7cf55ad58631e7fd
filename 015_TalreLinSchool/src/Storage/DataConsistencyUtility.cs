/*
 * Checks, and for profiles repairs, the keys and value types in the persisted app and profile
 * models. Two tables list the keys each model may hold and the full type name each value must
 * have. CheckAppModel and CheckProfileModel run CheckConsistency against those tables and only log
 * the result. ForceProfileModelConsistency runs the same check and, when it fails, removes the
 * profile entries whose values have the wrong type. Each public entry point catches and logs every
 * exception, so a check never throws into its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.AppVersion.UpdateNotifier;
using TalreLin.AccountServices.Login;
using TalreLin.Analytics.AmplitudeWeb;
using TalreLin.School.Activities.CardLine.Game;
using TalreLin.School.Activities.StatSandbox.Storage;
using TalreLin.School.App.Installers;
using TalreLin.School.Books;
using TalreLin.School.Core.Progression;
using TalreLin.School.Reports;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Utilities;
using Ralvania.Profiles;
using Ralvania.Profiles.Storage;
using UnityEngine;
using VALROVIA.Persistence;
using static VALROVIA.Persistence.FileBaseDataStorage;
using DataPersistenceObjectModel = VALROVIA.Persistence.DataPersistenceObjectModel;
using TeacherModeState = TalreLin.AccountServices.TeacherAccess.TeacherMode.State;

namespace TalreLin.School.Storage
{
    public static class DataConsistencyUtility
    {
        /// <summary>
        /// Only keys that are present are checked; a listed key missing from the data is not an
        /// error, and keys not listed here are ignored.
        /// </summary>
        public static Dictionary<string, string> ExpectedAppKeyTypeNameMap { get; } = new Dictionary<string, string>
        {
            {"AppVersion" , typeof(AppVersionManager.State).FullName},
            {ProfileManagerStorer.storageKey , typeof(ProfileManagerState).FullName},
            {"DataPersistence.CurrentMajorVersion", typeof(DataPersistenceCleaner.VersionState).FullName},
            {"AppUpdateNotifierState", typeof(AppUpdateNotifierViewController.State).FullName},
            {"LoginAccess.Save", typeof(StringWrapper).FullName},
            {"TeacherMode", typeof(TeacherModeState).FullName},
            {"BookLocation.BookBundle", typeof(BookInfoFetcher.BookInfoBundle).FullName},
            {"UserType", typeof(UserTypeManager.State).FullName},
            {"amplitudeQueue", typeof(AmplitudeWebUnsentEventStorer.State).FullName}
        };

        /// <summary>
        /// The profile table holds Type objects so the repair code can compare exact types; the
        /// keys must match the literals used with Mismatch below.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, Type>> ExpectedProfileKeyTypePairs { get; } =
            new List<KeyValuePair<string, Type>>
            {
                new KeyValuePair<string, Type>("Status", typeof(StatusInfo)),
                new KeyValuePair<string, Type>("Progression", typeof(ProgressionStatus)),
                new KeyValuePair<string, Type>("Stickers/Packs", typeof(StickerPackManagerState)),
                new KeyValuePair<string, Type>("Stickers/Instances",
                    typeof(StickerInstanceManagerState)),
                new KeyValuePair<string, Type>("CardLineGameLevel", typeof(CardLineGame.State)),
                new KeyValuePair<string, Type>("Stat_Snapshots", typeof(StatState)),
                new KeyValuePair<string, Type>("ActivityReportManager.ReportsToSendQueue", typeof(StringWrapper)),
                new KeyValuePair<string, Type>("ActivityReportManager.MaximumReportsReachedOccurences", typeof(StringWrapper)),
            };

        /// <summary>
        /// Property initializers run in textual order, so ExpectedProfileKeyTypePairs is already
        /// built when this string map is derived from it.
        /// </summary>
        private static Dictionary<string, string> ProfileKeyTypeFullNameMap { get; } =
            ExpectedProfileKeyTypePairs.ToDictionary(p => p.Key, p => p.Value.FullName);

        /// <summary>
        /// whereString only labels the log lines with the caller's context; the result of the check
        /// is not returned.
        /// </summary>
        public static void CheckAppModel(object toCheck, string whereString)
        {
            try
            {
                CheckConsistency(toCheck, whereString, ExpectedAppKeyTypeNameMap, "app.json");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void CheckProfileModel(object toCheck, string whereString)
        {
            try
            {
                CheckConsistency(toCheck, whereString, ProfileKeyTypeFullNameMap, "profile.json");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Collects problems as message and level pairs, logs each one, then returns true when none
        /// has Error level, so warnings alone still pass. For example, if "Status" holds a
        /// ProgressionStatus, one wrong-type error is logged and the result is false.
        /// </summary>
        private static bool CheckConsistency(object ToCheck, string whereString,
            Dictionary<string, string> typeNames, string fileName)
        {
            // With this constant false, the per-key trace logs below never run; set it to true to
            // trace each key and value.
            const bool logKeys = false;
            var errors = new List<Tuple<string, LogType>>();

            Debug.Log($"About to do a consistency check from data in {fileName} during {whereString} (log keys: {logKeys})");

            if (ToCheck == null)
            {
                errors.Add(new Tuple<string, LogType>("null model", LogType.Error));
            }
            else
            {
                // A non-null object that is not a DataPersistenceObjectModel makes this cast yield
                // null and GetData throw; the public wrappers catch and log that.
                var dataDictionary = (ToCheck as DataPersistenceObjectModel).GetData();
                if (dataDictionary == null)
                {
                    errors.Add(new Tuple<string, LogType>("null GetData()", LogType.Error));
                }
                else if (dataDictionary.Count == dataDictionary.Values.Count(value => value == null))
                {
                    // This also matches an empty dictionary, where 0 equals 0, and it is only a
                    // warning, so such data counts as consistent.
                    errors.Add(
                        new Tuple<string, LogType>("all keys are null: changed namespaces in 2022", LogType.Warning));
                }
                else
                {
                    foreach (var typeName in typeNames)
                    {
                        if (logKeys)
                        {
                            Debug.Log("Checking key " + typeName.Key);
                        }

                        // Absent keys are skipped; a present key fails if its value is null or its
                        // runtime type's full name differs, so even a derived type counts as
                        // wrong.
                        if (dataDictionary.ContainsKey(typeName.Key))
                        {
                            if (logKeys)
                            {
                                Debug.Log($"Checking value {dataDictionary[typeName.Key]}");
                            }

                            if (dataDictionary[typeName.Key] == null)
                            {
                                errors.Add(new Tuple<string, LogType>("null " + typeName.Key, LogType.Error));
                            }
                            else if (dataDictionary[typeName.Key].GetType().FullName != typeName.Value)
                            {
                                errors.Add(new Tuple<string, LogType>(
                                    $"wrong type for key: {typeName.Key}, got {dataDictionary[typeName.Key].GetType()}, expected {typeName.Value}",
                                    LogType.Error));
                            }
                        }
                    }
                }
            }

            if (errors.Count <= 0)
            {
                Debug.Log("No consistency error in " + fileName + " during " + whereString);
            }
            else
            {
                // Only Error and Warning entries are ever added above; any other level throws, and
                // the public wrapper catches that.
                foreach (var error in errors)
                {
                    switch (error.Item2)
                    {
                        case LogType.Error:
                            Debug.LogError("DataConsistencyChecker: error: " + whereString + " " + fileName + ": " + error.Item1);
                            break;
                        case LogType.Warning:
                            Debug.LogWarning("DataConsistencyChecker: warning: " + whereString + " " + fileName + ": " + error.Item1);
                            break;
                        case LogType.Assert:
                        case LogType.Log:
                        case LogType.Exception:
                            throw new ArgumentException($"unsupported log type {error.Item2}");
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                
                // The summary count includes warnings as well as errors, but it is logged only
                // when at least one Error exists.
                if (errors.Any(error => error.Item2 == LogType.Error))
                {
                    Debug.LogException(new Exception($"Found {errors.Count} consistency errors in {fileName}"));
                }
            }

            // Consistent means no Error-level entry; ForceProfileModelConsistencyInternal relies
            // on this to decide whether to repair.
            return errors.All(error => error.Item2 != LogType.Error);
        }

        /// <summary>
        /// The repair edits the model's dictionary in place and reports each reset through
        /// BugFix.Report.
        /// </summary>
        public static void ForceProfileModelConsistency(object toCheck, string whereString)
        {
            try
            {
                ForceProfileModelConsistencyInternal(toCheck, whereString, ProfileKeyTypeFullNameMap);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void ForceProfileModelConsistencyInternal(object toCheck, string whereString,
            Dictionary<string, string> typeNames)
        {
            // Anything that is not a model, including null, returns silently, without even the
            // consistency log.
            if (!(toCheck is DataPersistenceObjectModel toCheckModel))
            {
                return;
            }

            // Consistent data is left untouched, and the check logs its own findings before any
            // repair.
            var consistent = CheckConsistency(toCheck, whereString, typeNames, "profile.json");
            if (consistent) return;

            var data = toCheckModel.GetData();

            // All flags are computed before anything is removed, so each flag reflects the data as
            // loaded.
            var statusMismatch = Mismatch<StatusInfo>("Status");
            var progressionStatusMismatch = Mismatch<ProgressionStatus>("Progression");
            var stickerPackMismatch = Mismatch<StickerPackManagerState>("Stickers/Packs");
            var stickerInstanceMismatch = Mismatch<StickerInstanceManagerState>("Stickers/Instances");
            var cardLineGameLevelMismatch = Mismatch<CardLineGame.State>("CardLineGameLevel");
            var statSnapshotsMismatch = Mismatch<StatState>("Stat_Snapshots");
            var activityReportsQueueMismatch =
                Mismatch<StringWrapper>("ActivityReportManager.ReportsToSendQueue");
            var activityReportsMaxMismatch = Mismatch<StringWrapper>("ActivityReportManager.MaximumReportsReachedOccurences");
            // A bad Status or Progression wipes every profile key and returns at once; the later
            // repairs are then moot on empty data.
            if (statusMismatch || progressionStatusMismatch)
            {
                data.Clear();
                BugFix.Report(string.Format("Invalid {0} {1} or {2} {3}, resetting", "Status",
                    statusMismatch, "Progression", progressionStatusMismatch));
                return;
            }

            // Packs and instances are removed together, even if only one of them mismatched.
            if (stickerPackMismatch || stickerInstanceMismatch)
            {
                if (data.ContainsKey("Stickers/Instances"))
                {
                    data.Remove("Stickers/Instances");
                }

                if (data.ContainsKey("Stickers/Packs"))
                {
                    data.Remove("Stickers/Packs");
                }

                if (stickerPackMismatch) BugFix.Report("Invalid Stickers/Packs, resetting");
                if (stickerInstanceMismatch) BugFix.Report("Invalid Stickers/Instances, resetting");
            }

            if (cardLineGameLevelMismatch)
            {
                data.Remove("CardLineGameLevel");
                BugFix.Report("Invalid CardLineGameLevel, resetting");
            }

            if (statSnapshotsMismatch)
            {
                data.Remove("Stat_Snapshots");
                BugFix.Report("Invalid Stat_Snapshots, resetting");
            }

            // The two report keys are likewise reset as a pair when either one mismatches.
            if (activityReportsQueueMismatch || activityReportsMaxMismatch)
            {
                if (data.ContainsKey("ActivityReportManager.ReportsToSendQueue"))
                {
                    data.Remove("ActivityReportManager.ReportsToSendQueue");
                }

                if (data.ContainsKey("ActivityReportManager.MaximumReportsReachedOccurences"))
                {
                    data.Remove("ActivityReportManager.MaximumReportsReachedOccurences");
                }

                if (activityReportsMaxMismatch)
                    BugFix.Report("Invalid ActivityReportManager.MaximumReportsReachedOccurences, resetting");
                if (activityReportsQueueMismatch)
                    BugFix.Report("Invalid ActivityReportManager.ReportsToSendQueue, resetting");
            }


            // True only for a present key whose value is null or not exactly of type T; an absent
            // key gives false. A local function may be called before its declaration, and it
            // captures data.
            bool Mismatch<T>(string key)
            {
                return data.TryGetValue(key, out object value) && (value == null || value.GetType() != typeof(T));
            }
        }
    }
}
