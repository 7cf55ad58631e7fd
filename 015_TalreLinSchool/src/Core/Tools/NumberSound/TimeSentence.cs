/*
 * Holds a time of day as a list of words and remembers which word is the minute and which is the
 * hour, along with the numeric minute and hour. Join builds the display string, either plain or
 * wrapped in rich-text color tags. To do this it edits the word list in place during the call,
 * then writes the minute and hour words back and lowercases the first word. GetSayableEquivalent
 * builds a second sentence whose style has the Digit flag set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreLin.School.Utilities;

namespace TalreLin.School.Core.Tools.NumberSound
{
    public class TimeSentence : List<string>
    {
        /// <summary>
        /// These flags say whether the minute word, and likewise the hour word, may be replaced by
        /// its digits in GetSayableEquivalent.
        /// </summary>
        private bool m_MinuteIsANumber = true;
        private bool m_HourIsANumber = true;

        /// <summary>
        /// Positions of the minute and hour words in the list. -1 means the sentence has no such
        /// word, and every use checks for it.
        /// </summary>
        private readonly int minuteIdx;
        private readonly int hourIdx;
        public readonly NumberTimeManager.Style style;
        private int minute, hour;
        
        public TimeSentence(List<string> list, int minuteIdx, bool _MinuteIsANumber, int hourIdx, bool _HourIsANumber, NumberTimeManager.Style style, int minute, int hour)
            : base(list)
        {
            this.minuteIdx = minuteIdx;
            this.hourIdx = hourIdx;
            this.style = style;
            this.minute = minute;
            this.hour = hour;
            m_MinuteIsANumber = _MinuteIsANumber;
            m_HourIsANumber = _HourIsANumber;
        }
        
        /// <summary>
        /// Needs at least one word when firstLetterCapital is true. The first word is title-cased
        /// only for the join and then lowercased with ToLowerInvariant, so it ends up lowercased
        /// even if it was not lowercase before.
        /// </summary>
        public string Join(bool firstLetterCapital = true)
        {
            if (firstLetterCapital)
            {
                this[0] = this[0].ToTitleCase();
            }

            var joined = string.Join(" ", ToArray());

            if (firstLetterCapital)
            {
                this[0] = this[0].ToLowerInvariant();
            }

            return joined;
        }

        /// <summary>
        /// Example: the words "five past three" with minuteIdx 0 and hourIdx 2 give
        /// &lt;color=N&gt;&lt;color=M&gt;Five&lt;/color&gt; past
        /// &lt;color=H&gt;three&lt;/color&gt;&lt;/color&gt;, where N, M and H are the given colors.
        /// The words are saved before tagging and written back after joining, so the list holds no
        /// tags after the call.
        /// </summary>
        public string Join(string hourColor, string minuteColor, string normalColor, bool firstLetterCapital = true)
        {
            if (firstLetterCapital)
            {
                this[0] = this[0].ToTitleCase();
            }

            string minuteString = "";
            string hourString = "";

            if (minuteIdx != -1)
            {
                minuteString = this[minuteIdx];
                this[minuteIdx] = Colorize(this[minuteIdx], minuteColor);
            }
            if (hourIdx != -1)
            {
                hourString = this[hourIdx];
                this[hourIdx] = Colorize(this[hourIdx], hourColor);
            }
            
            var joined = string.Join(" ", ToArray());

            if (minuteIdx != -1)
            {
                this[minuteIdx] = minuteString;
            }
            if (hourIdx != -1)
            {
                this[hourIdx] = hourString;
            }

            if (firstLetterCapital)
            {
                this[0] = this[0].ToLowerInvariant();
            }

            return Colorize(joined, normalColor);
        }
        
        /// <summary>
        /// Builds &lt;color=X&gt;text&lt;/color&gt;, inserting color exactly as given.
        /// </summary>
        private string Colorize(string text, string color)
        {
            StringBuilder sb = new StringBuilder();
            return sb.Append("<color=").Append(color).Append(">").Append(text).Append("</color>").ToString();
        }

        /// <summary>
        /// If the Digit flag is already set, the same instance is returned. Otherwise a new list is
        /// built in which the flagged number words become digits; for example, minute 5 turns
        /// "five" into "5". The XOR then sets Digit, because that bit was clear.
        /// </summary>
        public TimeSentence GetSayableEquivalent()
        {
            if ((style & NumberTimeManager.Style.Digit) > 0)
            {
                return this;
            }

            List<string> words = this.Select(item => (string)item.Clone()).ToList();

            if (minuteIdx != -1 && m_MinuteIsANumber)
            {
                words[minuteIdx] = minute.ToString();
            }
            if (hourIdx != -1 && m_HourIsANumber)
            {
                words[hourIdx] = hour.ToString();
            }

            return new TimeSentence(words, minuteIdx, m_MinuteIsANumber, hourIdx, m_HourIsANumber, style ^ NumberTimeManager.Style.Digit, minute, hour);
        }
    }
}
