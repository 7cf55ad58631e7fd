/*
 * Achievement components whose target is a time or a price. AchievementTimeBase parses its text
 * into signed times. It evaluates by comparing the resulting time with the rounded clock of the
 * scene's time sandbox. AchievementTextTime turns the text into a sentence, and
 * AchievementTextTimeDigit shows it with h replaced by a colon. AchievementVendingMoney totals the
 * prices of unparented vending items against a serialized target.
 */
using System.Collections.Generic;
using System.Text;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Tools.NumberSound;
using Humanizer;
using UnityEngine;
using VALROVIA.MathExpression;
using Object = UnityEngine.Object;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementTextTime : AchievementTimeBase
    {
        public override string GetTextMessage()
        {
            var sentence = new StringBuilder();
            // The first parsed entry is the base time and is rendered in full. Each later entry is
            // appended as a plus or minus amount according to its sign, so at least one entry is
            // required before index 0 is read.
            List<SignedDateTime> signedDateTime = NumberTimeUtils.ParseSignedDateTimes(base.GetTextMessage());
            var time = GetTimeSentenceFromDateTime(signedDateTime[0].dateTime);
            string plus = LegacyLocalizationManager.GetWithFallback("Math.Plus", "plus").ToLower();
            string minus = LegacyLocalizationManager.GetWithFallback("Math.Minus", "minus").ToLower();

            sentence.Append(time.Join(true));
            for (int i = 1; i < signedDateTime.Count; i++)
            {
                string addTime = GetAddTimeSentence(signedDateTime[i].dateTime);
                // A sign of zero counts as plus; e.g. entries 3:00, +1:15, -0:20 produce the base
                // time followed by plus 1 hour 15 minutes and minus 20 minutes in words.
                sentence.AppendFormat(" {0} {1}", signedDateTime[i].sign >= 0 ? plus : minus, addTime);
            }

            return sentence.ToString();
        }

        static string GetAddTimeSentence(System.DateTime _time)
        {
            var sentence = new StringBuilder();

            // Only hour and minute are used. A zero part is left out, and the singular label is
            // used only for exactly 1: 1:20 gives one hour and twenty minutes, while 0:00 gives an
            // empty string. Each part ends with a space.
            int hour = _time.Hour;
            int minute = _time.Minute;

            string textHour = LegacyLocalizationManager.GetWithFallback("Gym.Activity.TimeMiniGame.Hour", "Hour");
            string textHours = LegacyLocalizationManager.GetWithFallback("Gym.Activity.TimeMiniGame.Hours", "Hours");
            string textMinute = LegacyLocalizationManager.GetWithFallback("Gym.Activity.TimeMiniGame.Minute", "Minute");
            string textMinutes = LegacyLocalizationManager.GetWithFallback("Gym.Activity.TimeMiniGame.Minutes", "Minutes");

            if (hour > 0)
            {
                sentence.AppendFormat("{0} {1} ", hour.Humanize(DisplayTypeEnum.Words, null), (hour > 1 ? textHours : textHour).ToLower());
            }

            if (minute > 0)
            {
                sentence.AppendFormat("{0} {1} ", minute.Humanize(DisplayTypeEnum.Words, null), (minute > 1 ? textMinutes : textMinute).ToLower());
            }

            return sentence.ToString();
        }

        TimeSentence GetTimeSentenceFromDateTime(System.DateTime _time)
        {
            var culture = System.Globalization.CultureInfo.CurrentUICulture;

            // The injected locale's UI culture, when present, takes precedence over the thread's
            // current UI culture.
            if (locale != null) culture = locale.CurrentLocaleUI.CultureInfo;

            var numberTimeManager = new NumberTimeManager();
            return numberTimeManager.GetTime(_time, culture, NumberTimeManager.Style.Default);
        }
    }

    public class AchievementTextTimeDigit : AchievementTimeBase
    {
        public override string GetTextMessage()
        {
            var time = base.GetTextMessage();
            // Every 'h' becomes a colon, e.g. 3h15 displays as 3:15.
            return time.Replace('h', ':');
        }
    }

    public class AchievementTimeBase : AchievementTextBase
    {
        [global::Zenject.Inject] protected VALROVIA.Glocalization.LocaleManager locale;

        void GetAllTextTime()
        {
            var ar = new List<TimeValue>();

            for (int i = 0; i < 12; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    TimeValue tv = GetTextTime(i, j * 15);
                    ar.Add(tv);
                }
            }
        }

        protected TimeValue GetTextTime(int hour, int minute)
        {
            var numberTimeManager = new NumberTimeManager();
            // Only hour and minute matter here; the date is fixed. Hour must be 0–23 and minute
            // 0–59, or the DateTime constructor throws.
            var date = new System.DateTime(2000, 1, 1, hour, minute, 0);
            TimeSentence ts = numberTimeManager.GetTime(date, locale.CurrentLocaleUI.CultureInfo,
                NumberTimeManager.Style.Default);
            return new TimeValue
            {
                m_Hour = hour,
                m_Minute = minute,
                m_TimeText = ts.Join(true)
            };
        }

        protected class TimeValue
        {
            public string m_TimeText;
            public int m_Hour;
            public int m_Minute;
        }

        public override bool Evaluate()
        {
            // The target time is built from all the parsed entries. A TimeSandboxManager must be
            // in the scene, since the result of the lookup is used without a check.
            var t = NumberTimeUtils.GetDateTime(NumberTimeUtils.ParseSignedDateTimes(base.GetTextMessage()));
            School.Activities.Time_Sandbox.TimeSandboxManager timeSandboxManager =
                (School.Activities.Time_Sandbox.TimeSandboxManager) Object.FindObjectOfType(
                    typeof(School.Activities.Time_Sandbox.TimeSandboxManager));
            var clockTime = timeSandboxManager.GetRoundedClock();
            // Hours must match exactly on a 24-hour display. On a 12-hour display they are
            // compared modulo 12, so a clock at 15:30 matches a 3:30 target. Minutes must always
            // match.
            bool isCorrect = clockTime.Hour == t.Hour;
            if (timeSandboxManager.DisplayIs12())
                isCorrect = (clockTime.Hour % 12) == (t.Hour % 12);
            isCorrect &= clockTime.Minute == t.Minute;
            return isCorrect;
        }
    }

    public class AchievementVendingMoney : VALROVIA.Achievements.AchievementComponent,
        VALROVIA.Achievements.IAchievementEvaluator
    {
        /// <summary>
        /// The collected total must equal this value exactly; more or less both evaluate false.
        /// </summary>
        [SerializeField] private int m_PriceTarget;

        public bool Evaluate()
        {
            School.Core.Tools.MoneyMachine.VendingItem[] vends =
                Object.FindObjectsOfType<School.Core.Tools.MoneyMachine.VendingItem>();
            int priceCollected = 0;
            for (int i = 0; i < vends.Length; i++)
            {
                // Only items with no parent transform count; e.g. detached items priced 2 and 3
                // against a target of 5 evaluate true.
                if (vends[i].transform.parent == null)
                    priceCollected += vends[i].Price;
            }

            return priceCollected == m_PriceTarget;
        }
    }
}
