/*
 * Sends problems to Unity's log as InvalidOperationException entries tagged with the active scene
 * name and the build product id from BuildEnv.instance, or throws them outright. ReportOnce keeps
 * a static list of ids so each id is logged at most once per run. FailIf and FailIfNull throw
 * instead of logging, halting the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.School.Utilities
{
    public static class BugFix
    {
        private static readonly List<string> reportedIds = new List<string>();

        public static void ReportOnce(string _ReportedID, string _message)
        {
            // Contains is a linear scan over every id reported so far.
            if (reportedIds.Contains(_ReportedID))
            {
                return;
            }

            Report(_ReportedID + " : " + _message + ExtraGameInformation());
            // The id is recorded only after Report returns.
            reportedIds.Add(_ReportedID);
        }

        public static string ExtraGameInformation()
        {
            return ". Scene:" + SceneManager.GetActiveScene().name + " productId:" + BuildEnv.instance.GetBuildProductId();
        }

        public static void Report(string _message)
        {
            Debug.LogException(new InvalidOperationException(_message + ExtraGameInformation()));
        }

        public static void ReportIf(bool _condition, string _message)
        {
            if (_condition)
                Report(_message);
        }

        public static void FailIf(bool _condition, string _message)
        {
            if (_condition)
                throw new InvalidOperationException(_message + ExtraGameInformation());
        }

        public static void FailIfNull(object _obj, string _message)
        {
            FailIf(_obj == null, _message);
        }
    }
}
