/*
 * Speaks and checks a target clock time for a time achievement. GetDateTime and Evaluate both read
 * the hour and minute from the second '_'-separated token of m_Formula, which comes from the base
 * class. Play turns that time into a localized sentence and hands it to NumberTimeManager.
 * Evaluate compares the same hour and minute with the rounded clock of the scene's
 * TimeSandboxManager.
 */
using System;
using TalreLin.School.Activities.Time_Sandbox;
using TalreLin.School.Core.Tools.NumberSound;
using UnityEngine;
using Zenject;
using VALROVIA.Achievements;
using VALROVIA.Glocalization;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementAudioTime :
        AchievementTimeBase,
        IAchievementAudioPlayer
    {
        /// <summary>
        /// Filled by Zenject; Play reads its current UI culture, so injection must have happened
        /// before Play runs.
        /// </summary>
        [Inject]
        private LocaleManager localeManager;
        /// <summary>
        /// Shared by every instance; it holds the id returned by the most recent Say call from any
        /// of them.
        /// </summary>
        static int numberTimeManagerLastSentenceId = -1;

        public void Play()
        {
            TimeSentence sentence = numberTimeManager.GetTime(GetDateTime(), localeManager.CurrentLocaleUI.CultureInfo, NumberTimeManager.Style.Default);
            numberTimeManagerLastSentenceId = numberTimeManager.Say(sentence);
        }

        NumberTimeManager numberTimeManager = new NumberTimeManager();
        System.DateTime GetDateTime()
        {
            // Example: with a formula of A_14h05, token 1 is "14h05", which splits on 'h' into
            // "14" and "05" and gives 14:05 on the default date; hours past 23 roll into the next
            // day through AddHours.
            var values = m_Formula.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)[1]
                                  .Split(new[] { '.', ':', 'h', 'H' }, StringSplitOptions.RemoveEmptyEntries);
            var dateTime = new DateTime();
            dateTime = dateTime.AddHours(int.Parse(values[0]));
            dateTime = dateTime.AddMinutes(int.Parse(values[1]));
            return dateTime;
        }

        public override bool Evaluate()
        {
            var values = m_Formula.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)[1]
                                  .Split(new[] { '.', ':', 'h', 'H' }, StringSplitOptions.RemoveEmptyEntries);
            var clock = FindObjectOfType<TimeSandboxManager>();
            var time = clock.GetRoundedClock();
            var hour = int.Parse(values[0]);
            var minute = int.Parse(values[1]);
            // Minutes must match exactly, while hours match either exactly or, when the clock
            // forces 12-hour mapping, modulo 12, so a target of 15:20 accepts a clock showing
            // 3:20.
            if (time.Minute == minute)
            {
                if (time.Hour == hour) { return true; }
                if (clock.GetforceMapTo12() &&
                    time.Hour % 12 == hour % 12) { return true; }
            }
            return false;
        }
    }
}
