/*
 * Treatments are kept as one newline-joined string under a per-account key. Each report or query
 * reads and splits that string again, and a report adds its name only if absent.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace TalreLin.Treatments
{
    /// <summary>
    /// Records which treatments (named steps of a campaign, such as "DBSchool.Demo3.End") the current
    /// account has received, kept per account in PlayerPrefs.
    /// </summary>
    public class TreatmentsManager
    {
        private const string KeyPrefix = "Treatments.";

        private string accountID;

        /// <summary>
        /// A null account id gives the bare prefix, so treatments reported before SetAccountID
        /// share one key.
        /// </summary>
        private string Key => KeyPrefix + (accountID ?? "");

        public void SetAccountID(string accountID)
        {
            this.accountID = accountID;
        }

        public void ReportTreatment(string treatment)
        {
            var treatments = GetTreatments();
            if (treatments.Contains(treatment))
                return;
            treatments.Add(treatment);
            PlayerPrefs.SetString(Key, string.Join("\n", treatments));
            PlayerPrefs.Save();
        }

        public IObservable<bool> HasReceivedTreatment(string treatment)
        {
            return Observable.Return(GetTreatments().Contains(treatment));
        }

        private List<string> GetTreatments()
        {
            var saved = PlayerPrefs.GetString(Key, "");
            // An empty saved string means no treatments, since splitting it would yield one empty
            // entry.
            return saved.Length == 0 ? new List<string>() : new List<string>(saved.Split('\n'));
        }
    }
}
