/*
 * Turns a clock time into a list of words for US English, French, Norwegian (both codes) or
 * Finnish, following Style flags for digits, quarter words, counting down and a 12-hour clock.
 * Each culture builds an hour part and a minute part, then joins them in its spoken order. The
 * positions of the hour and minute number words within the joined list are recorded, with -1 when
 * that part has no number. The words, positions, flags and the rewritten hour and minute go into a
 * TimeSentence. Say then hands that sentence to NbrSoundMgr, and refuses while the last one it
 * started is still playing. NumberTimeUtils parses "hh:mm"-style strings and adds or subtracts
 * them.
 */
using TalreLin.School.Core.Tools.NumBox;
using Humanizer;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.NumberSound
{
    public class NumberTimeManager
    {
        /// <summary>
        /// Fixed word tables that the culture methods read by index. The order of entries matters.
        /// </summary>
        static string[] wordsNO = new string[] { "klokka", "er", "over", "kvart", "på", "halv", ":" };
        static string[] wordsFR = new string[] { "heure", "minute", "quart", "demi", "et", "le", "moins", "minuit", "midi", "h"};
        static string[] wordsFI = new string[] { "kello", "on", "minuutin", "minuuttia", "vartin", "varttia", "puoli", "yli", "vaille", "keskiyö", "keskipäivä", ":", "yhden"};
        static string[] wordsEN = new string[] { "o'clock", "minute", "past", "to", "quarter", "half", "noon", "midnight", ":"};

        /// <summary>
        /// Bit flags that can be combined. Norwegian reads only Digit, English and Finnish read
        /// Digit and UseQuarterVariation, and French reads all four.
        /// </summary>
        [Flags] public enum Style
        {
            Default = 0,
            Digit = 1,
            UseQuarterVariation = 2,
            Remaining = 4,
            On12H = 8,
        }
        /// <summary>
        /// Any other culture name matches no case, which leaves an empty word list, both indices at
        /// -1 and hour and minute at 0. The hour and minute passed on are the values the culture
        /// method rewrote, for example 10 rather than 50 for "ten to".
        /// </summary>
        public TimeSentence GetTime(DateTime time, CultureInfo culture, Style style = Style.Default)
        {
            bool isDigit = ((int)style & (int)Style.Digit) > 0;
            bool isApprox = ((int)style & (int)Style.UseQuarterVariation) > 0;
            bool isNegative = ((int)style & (int)Style.Remaining) > 0;
            bool isOn12H = ((int)style & (int)Style.On12H) > 0;

            List<string> sentence = new List<string>();
            int minuteIdx = -1; // position of minute part in time sentence
            int hourIdx = -1; // position of hour part in time sentence
            int minute = 0;
            int hour = 0;
            bool minuteIsANumber = true;
            bool hourIsANumber = true;

            switch (culture.Name)
            {
                case "en-US":
                    sentence.AddRange(GetTime_EN(time, isDigit, isApprox, out minuteIdx, out hourIdx, out minute, out hour));
                    break;
                case "fr-FR":
                    sentence.AddRange(GetTime_FR(time, isDigit, isApprox, isNegative, isOn12H, out minuteIdx, out hourIdx, out minute, out hour));
                    break;
                case "nn-NO":
                case "nb-NO": // Norway codes
                    sentence.AddRange(GetTime_NO(culture, time, isDigit, out minuteIdx, out hourIdx, out minute, out hour));
                    break;
                case "fi-FI":
                    sentence.AddRange(GetTime_FI(time, isDigit, isApprox, out minuteIdx, out minuteIsANumber, out hourIdx, out minute, out hour));
                    break;
            }

            return new TimeSentence(sentence, minuteIdx, minuteIsANumber, hourIdx, hourIsANumber, style, minute, hour);
        }

        /// <summary>
        /// The hour part comes first and is given the unmodified minute, so its own "moins" check
        /// sees the clock value. The minute index is then shifted past the hour words. For example,
        /// 14:20 without flags gives [hour words, heures, et, minute words, minutes], with hourIdx
        /// 0 and minuteIdx 3.
        /// </summary>
        private List<string> GetTime_FR(DateTime time, bool isDigit, bool isApprox, bool isNegative, bool isOn12H, out int minuteIdx, out int hourIdx, out int minute, out int hour)
        {
            hour = time.Hour;
            minute = time.Minute;
            List<string> sentence = new List<string>();

            // Hours
            sentence.AddRange(GetHourPart_FR(ref hour, minute, isOn12H, isNegative, isDigit, isApprox, out hourIdx));

            // Minutes
            int minutePartStart = sentence.Count;
            sentence.AddRange(GetMinutePart_FR(ref minute, isDigit, isApprox, isNegative, out minuteIdx));
            minuteIdx = minuteIdx == -1 ? -1 : minuteIdx + minutePartStart;
            return sentence;
        }

        /// <summary>
        /// is24H records whether the clock hour was 0 or 23, before the hour is advanced or
        /// wrapped. It later decides between the midnight and noon words when the hour has become 0
        /// or 12.
        /// </summary>
        private List<string> GetHourPart_FR(ref int hour, int minute, bool isOn12H, bool isNegative,bool isDigit, bool isApprox, out int hourIdx)
        {
            List<string> part = new List<string>();
            hourIdx = -1;
            bool is24H = false;
            if (hour == 0 || hour == 23)
            {
                is24H = true;
            }
            // When counting down in word mode, a minute over 30 names the coming hour. For
            // example, 23:40 becomes 24 and then wraps to 0 below.
            if (!isDigit)
            {
                if (isNegative)
                {
                    if (minute > 30)
                    {
                        hour++;
                    }
                }
            }

            if (hour >= 24)
            {
                hour = 0;
            }

            // Only hours above 12 are reduced, so 12 stays 12 and 0 stays 0.
            if (isOn12H)
            {
                if (hour > 12)
                {
                    hour -= 12;
                }
            }

            if (isDigit)
            {
                part.Add(hour.ToString());
                hourIdx = 0;
                part.Add(wordsFR[9]);
            }
            else
            {
                // In quarter mode, hours 0 and 12 are spoken as midnight or noon. No hour index is
                // set, because no number word is present.
                if (isApprox)
                {
                    if (hour == 0 || hour == 12)
                    {
                        if (is24H) // Minuit
                        {
                            part.Add(wordsFR[7]);
                        }
                        else
                        {
                            part.Add(wordsFR[8]);
                        }
                    }
                    else
                    {
                        part.Add(hour.ToWords(GrammaticalGender.Feminine, CultureInfo.GetCultureInfo("fr-FR")).ToLowerInvariant());
                        hourIdx = 0;
                        // "heure" takes a plural s except for hours 1 and 0.
                        part.Add(wordsFR[0] + (hour == 1 || hour == 0 ? "" : "s"));
                    }
                }
                else
                {
                    part.Add(hour.ToWords(GrammaticalGender.Feminine, CultureInfo.GetCultureInfo("fr-FR")).ToLowerInvariant());
                    hourIdx = 0;
                    part.Add(wordsFR[0] + (hour == 1 || hour == 0 ? "" : "s"));
                }
            }

            return part;
        }

        /// <summary>
        /// minuteIdx is 1 in word mode because the number follows "et" or "moins". The quarter and
        /// half phrases leave it at -1 because they contain no minute number. Minute 0 adds
        /// nothing.
        /// </summary>
        private List<string> GetMinutePart_FR(ref int minute, bool isDigit, bool isApprox, bool isNegative, out int minuteIdx)
        {
            List<string> part = new List<string>();
            minuteIdx = -1;
            if (isDigit)
            {
                part.Add(minute.ToString());
                minuteIdx = 0;
            }
            else
            {
                if (isApprox)
                {
                    switch (minute)
                    {
                        case 15:
                            part.Add(wordsFR[4]);
                            part.Add(wordsFR[2]);
                            break;
                        case 30:
                            part.Add(wordsFR[4]);
                            part.Add(wordsFR[3]);
                            break;
                        // Counting down gives "moins le quart", and the hour part has already
                        // moved to the next hour because 45 is over 30. Otherwise the number three
                        // is followed by "quart".
                        case 45:
                            if (isNegative)
                            {
                                part.Add(wordsFR[6]);
                                part.Add(wordsFR[5]);
                                part.Add(wordsFR[2]);
                            }
                            else
                            {
                                part.Add(3.ToWords(CultureInfo.GetCultureInfo("fr-FR")).ToLowerInvariant());
                                part.Add(wordsFR[2]);
                            }
                            break;
                        default:
                            if (minute != 0)
                            {
                                // Counting down turns 50 into "moins" plus 10, and the caller
                                // receives 10 through ref.
                                if (isNegative && minute > 30)
                                {
                                    part.Add(wordsFR[6]);
                                    minute = 60 - minute;
                                }
                                else
                                {
                                    part.Add(wordsFR[4]);
                                }
                                part.Add(minute.ToWords(GrammaticalGender.Feminine, CultureInfo.GetCultureInfo("fr-FR")).ToLowerInvariant());
                                minuteIdx = 1;
                                part.Add(wordsFR[1] + (minute == 1 ? "" : "s"));
                            }
                            break;
                    }
                }
                else
                {
                    if (minute != 0)
                    {
                        if (isNegative && minute > 30)
                        {
                            part.Add(wordsFR[6]);
                            minute = 60 - minute;
                        }
                        else
                        {
                            part.Add(wordsFR[4]);
                        }
                        part.Add(minute.ToWords(GrammaticalGender.Feminine, CultureInfo.GetCultureInfo("fr-FR")).ToLowerInvariant());
                        minuteIdx = 1;
                        part.Add(wordsFR[1] + (minute == 1 ? "" : "s"));
                    }
                }
            }
            return part;
        }

        /// <summary>
        /// Word mode names the coming hour once the minute passes 15, which suits the "på halv"
        /// forms. Both modes then wrap to 1..12, so 15:05 in digit mode gives [3, :, 5] with
        /// hourIdx 0 and minuteIdx 2.
        /// </summary>
        private List<string> GetTime_NO(
            CultureInfo cultureInfo,
            DateTime time,bool isDigit, out int minuteIdx, out int hourIdx, out int minute, out int hour)
        {
            hour = time.Hour;
            minute = time.Minute;
            List<string> sentence = new List<string>();

            if (!isDigit && minute > 15)
                hour = hour + 1;  // Past quarter past, the coming hour is named

            if (hour > 12)
                hour -= 12;

            if (hour == 0)
                hour = 12;

            if (isDigit) // Used while in counting mode
            {
                // Hours
                sentence.AddRange(GetHourPart_NO(cultureInfo, hour, isDigit, out hourIdx));

                // Minutes
                int endFirstBody = sentence.Count;
                sentence.AddRange(GetMinutePart_NO(cultureInfo, ref minute, isDigit, out minuteIdx));
                minuteIdx = minuteIdx == -1 ? -1 : minuteIdx + endFirstBody;
            }
            else // Used inside narrative mode
            {
                sentence.Add(wordsNO[0]); // 'Klokka'
                sentence.Add(wordsNO[1]); // 'er'

                // Minutes
                int minutePartStart = sentence.Count;
                sentence.AddRange(GetMinutePart_NO(cultureInfo, ref minute, isDigit, out minuteIdx));
                minuteIdx = minuteIdx == -1 ? -1 : minuteIdx + minutePartStart;

                // Hours
                int hourPartStart = sentence.Count;
                sentence.AddRange(GetHourPart_NO(cultureInfo, hour, isDigit, out hourIdx));
                hourIdx = hourIdx == -1 ? -1 : hourIdx + hourPartStart;
            }

            return sentence;
        }

        /// <summary>
        /// In word mode the hour is a single word, so hourIdx goes from -1 to 0.
        /// </summary>
        private List<string> GetHourPart_NO(CultureInfo cultureInfo, int hour, bool isDigit, out int hourIdx)
        {
            List<string> part = new List<string>();
            hourIdx = -1;
            if (isDigit)
            {
                part.Add(hour.ToString());
                hourIdx = 0;
                part.Add(wordsNO[6]); // Colon
            }
            else
            {
                string word = hour.ToWords(GrammaticalGender.Feminine, cultureInfo);
                if (hour == 1)
                    word = GetOneTranslation_NO(cultureInfo);
                part.Add(word.ToLowerInvariant());
                hourIdx++;
            }

            return part;
        }

        /// <summary>
        /// Exact quarter and half phrases, and minute 0, have no number word, so minuteIdx stays
        /// -1. Other minutes are grouped by minute / 15: 1–14 count past the hour, 16–29 count to
        /// the half, 31–44 count past the half and 46–59 count to the hour. Each rewrites minute
        /// through ref.
        /// </summary>
        private List<string> GetMinutePart_NO(CultureInfo cultureInfo, ref int minute, bool isDigit, out int minuteIdx)
        {
            List<string> part = new List<string>();
            minuteIdx = -1;
            if (isDigit)
            {
                part.Add(minute.ToString());
                minuteIdx = 0;
            }
            else
            {
                string word;
                switch (minute)
                {
                    case 0:
                    case 60:
                        break;
                    case 15:
                        part.Add(wordsNO[3]);
                        part.Add(wordsNO[2]);
                        break;
                    case 30:
                        part.Add(wordsNO[5]);
                        break;
                    case 45:
                        part.Add(wordsNO[3]);
                        part.Add(wordsNO[4]);
                        break;
                    default:
                        minuteIdx = 0;
                        switch (minute / 15)
                        {
                            case 0: // Eg. "fem over"
                                word = minute == 1 ? GetOneTranslation_NO(cultureInfo) : minute.ToWords(GrammaticalGender.Feminine, cultureInfo).ToLowerInvariant();
                                part.Add(word);
                                part.Add(wordsNO[2]);
                                break;
                            case 1: // Eg. "ti på halv"
                                minute = 30 - minute;
                                word = minute == 1 ? GetOneTranslation_NO(cultureInfo) : minute.ToWords(GrammaticalGender.Feminine, cultureInfo).ToLowerInvariant();
                                part.Add(word);
                                part.Add(wordsNO[4]);
                                part.Add(wordsNO[5]);
                                break;
                            case 2: // Eg. "fem over halv"
                                minute = minute - 30;
                                word = minute == 1 ? GetOneTranslation_NO(cultureInfo) : minute.ToWords(GrammaticalGender.Feminine, cultureInfo).ToLowerInvariant();
                                part.Add(word);
                                part.Add(wordsNO[2]);
                                part.Add(wordsNO[5]);
                                break;
                            case 3: // Eg. "ti på"
                            default:
                                minute = 60 - minute;
                                word = minute == 1 ? GetOneTranslation_NO(cultureInfo) : minute.ToWords(GrammaticalGender.Feminine, cultureInfo).ToLowerInvariant();
                                part.Add(word);
                                part.Add(wordsNO[4]);
                                break;
                        }
                        break;
                }
            }
            return part;
        }

        /// <summary>
        /// Returns "ett" for nb-NO and "eitt" for any other culture name, which for this caller
        /// means nn-NO.
        /// </summary>
        private string GetOneTranslation_NO(CultureInfo cultureInfo)
        {
            if (cultureInfo.Name == "nb-NO")
                return "ett";
            return "eitt";
        }

        /// <summary>
        /// Both parts are built first so their indices can be checked. When neither has a number
        /// word, as with the midnight or noon word at minute 0, only the hour part is returned.
        /// Otherwise the order is "kello on", then the minute block, then the hour block, with each
        /// index shifted by the block's start.
        /// </summary>
        private List<string> GetTime_FI(
            DateTime time, bool isDigit, bool isApprox,
            out int minuteIdx, out bool minuteIsANumber, out int hourIdx, out int minute, out int hour)
        {
            hour = time.Hour;
            minute = time.Minute;
            List<string> sentence = new List<string>();

            // Hours
            var hourPart = GetHourPart_FI(ref hour, minute, isDigit, isApprox, out hourIdx);

            // Minutes
            var minutePart = GetMinutePart_FI(ref minute, isDigit, isApprox, out minuteIdx, out minuteIsANumber);


            if (hourIdx == -1 && minuteIdx == -1)
                return hourPart;

            sentence.Add(wordsFI[0]);
            sentence.Add(wordsFI[1]);

            // Minutes
            int startOfMinutesBlock = sentence.Count;
            sentence.AddRange(minutePart);
            minuteIdx = minuteIdx == -1 ? -1 : minuteIdx + startOfMinutesBlock;

            // Hours
            int startOfHoursBlock = sentence.Count;
            sentence.AddRange(hourPart);
            hourIdx = hourIdx == -1 ? -1 : hourIdx + startOfHoursBlock;

            return sentence;
        }

        /// <summary>
        /// In word mode a minute of 30 or more names the coming hour, and the result is wrapped to
        /// 1..12. An original hour of 0 therefore arrives here as 12 with is24H set.
        /// </summary>
        private List<string> GetHourPart_FI(ref int hour, int minute, bool isDigit, bool isApprox, out int hourIdx)
        {
            List<string> part = new List<string>();
            hourIdx = -1;
            if (isDigit)
            {
                part.Add(hour.ToString());
                hourIdx = 0;
                part.Add(wordsFI[11]); // colon
            }
            else
            {
                bool is24H = false;
                if (hour == 0 || hour == 23)
                {
                    is24H = true;
                }

                if (minute >= 30)
                {
                    hour += 1;
                }

                if (hour > 12)
                    hour -= 12;

                if (hour == 0)
                    hour = 12;

                // At minute 0 in quarter mode, an original hour of 0 gives the midnight word and
                // an original 12 gives the noon word. Both return without an hour index.
                if (isApprox && minute == 0)
                {
                    if (hour == 0 || hour == 12)
                    {
                        if (is24H) // Midnight
                        {
                            part.Add(wordsFI[9]);
                        }
                        else
                        {
                            part.Add(wordsFI[10]);
                        }
                        return part;
                    }
                }

                hourIdx = 0;
                part.Add(hour.ToWords(CultureInfo.GetCultureInfo("fi-FI")).ToLowerInvariant());

            }

            return part;
        }

        /// <summary>
        /// Quarter phrases in quarter mode and "puoli" at 30 leave minuteIdx at -1. Other minutes
        /// of 30 or more count down to the hour. For example, 50 becomes 10 followed by "minuuttia
        /// vaille", matching the hour part, which has moved to the next hour.
        /// </summary>
        private List<string> GetMinutePart_FI(ref int minute, bool isDigit, bool isApprox, out int minuteIdx, out bool minuteIsANumber)
        {
            List<string> part = new List<string>();
            minuteIdx = -1;
            minuteIsANumber = true;
            if (isDigit)
            {
                part.Add(minute.ToString());
                minuteIdx = 0;
            }
            else
            {
                if (isApprox)
                {
                    switch (minute)
                    {
                        case 15: // Vartin
                            part.Add(wordsFI[4]);
                            part.Add(wordsFI[7]);
                            return part;
                        case 45: // varttia
                            part.Add(wordsFI[5]);
                            part.Add(wordsFI[8]);
                            return part;
                    }
                }

                if (minute == 30) // Puoli
                {
                    part.Add(wordsFI[6]);
                }
                else if (minute != 0)
                {
                    bool fwd = true;
                    if (minute >= 30)
                    {
                        minute = 60 - minute;
                        fwd = false;
                    }

                    // One minute takes the form "yhden minuutin". Its word at minuteIdx is not a
                    // plain number, which minuteIsANumber = false signals.
                    if (minute == 1) // sentence is different for this
                    {
                        part.Add(wordsFI[12]);
                        part.Add(wordsFI[2]);
                        minuteIsANumber = false;
                    }
                    else
                    {
                        part.Add(minute.ToWords(CultureInfo.GetCultureInfo("fi-FI")).ToLowerInvariant());
                        part.Add(wordsFI[3]);
                    }
                    if (fwd)
                    {
                        part.Add(wordsFI[7]);
                    }
                    else
                    {
                        part.Add(wordsFI[8]);
                    }
                    minuteIdx = 0;
                }

            }
            return part;
        }

        /// <summary>
        /// The minute part comes first and the hour part follows, so only the hour index needs
        /// shifting. For example, 7:50 gives [ten, minutes, to, eight] with minuteIdx 0 and hourIdx
        /// 3.
        /// </summary>
        private List<string> GetTime_EN(DateTime time, bool isDigit, bool isApprox,
            out int minuteIdx, out int hourIdx, out int minute, out int hour)
        {
            hour = time.Hour;
            minute = time.Minute;
            List<string> sentence = new List<string>();

            // Minutes
            sentence.AddRange(GetMinutePart_EN(ref minute, isDigit, isApprox, out minuteIdx));

            // Hours
            int startHourPart = sentence.Count;
            // Takes the clock's minute, not the one GetMinutePart_EN rewrote (e.g. 50 to 10), so
            // past the half hour the coming hour is named.
            sentence.AddRange(GetHourPart_EN(ref hour, time.Minute, isDigit, isApprox, out hourIdx));
            if (hourIdx != -1)
            {
                hourIdx = hourIdx + startHourPart;
            }

            return sentence;
        }

        private List<string> GetHourPart_EN(ref int hour, int minute, bool isDigit, bool isApprox, out int hourIdx)
        {
            List<string> part = new List<string>();
            hourIdx = -1;
            if (isDigit)
            {
                part.Add(hour.ToString());
                hourIdx = 0;
                part.Add(wordsEN[8]);
            }
            else
            {
                // In quarter mode, hours 0 and 12 become midnight or noon whatever the minute, and
                // no hour index is set.
                if (isApprox)
                {
                    switch(hour)
                    {
                        case 0:
                        case 24:
                            part.Add(wordsEN[7]);
                            return part;
                        case 12:
                            part.Add(wordsEN[6]);
                            return part;
                        default:
                            break;
                    }
                }

                // Over 30 rather than at 30, so 30 stays "half past" the current hour while 31 and
                // later count toward the next one.
                if (minute > 30)
                {
                    hour = hour + 1;
                }
                
                if (hour > 12)
                    hour -= 12;

                if (hour == 0)
                    hour = 12;


                part.Add(hour.ToWords(CultureInfo.GetCultureInfo("en-US")).ToLowerInvariant());
                hourIdx = 0;
                // "o'clock" is added only on the exact hour.
                if (minute == 0)
                {
                    part.Add(wordsEN[0]);
                }
            }

            return part;
        }

        private List<string> GetMinutePart_EN(ref int minute, bool isDigit, bool isApprox, out int minuteIdx)
        {
            List<string> part = new List<string>();
            minuteIdx = -1;
            if (isDigit)
            {
                part.Add(minute.ToString());
                minuteIdx = 0;
            }
            else
            {
                if (isApprox)
                {
                    switch (minute)
                    {
                        case 15:
                            part.Add(wordsEN[4]);
                            part.Add(wordsEN[2]);
                            return part;
                        case 45:
                            part.Add(wordsEN[4]);
                            part.Add(wordsEN[3]);
                            return part;
                    }
                }

                // "half past" is produced whether or not quarter mode is on. Only the quarter
                // phrases depend on UseQuarterVariation.
                if (minute == 30)
                {
                    part.Add(wordsEN[5]);
                    part.Add(wordsEN[2]);
                }
                else if (minute != 0)
                {
                    if (minute < 30)
                    {
                        part.Add(minute.ToWords(CultureInfo.GetCultureInfo("en-US")).ToLowerInvariant());
                        part.Add(wordsEN[1] + (minute == 1 || minute == 0 ? "" : "s"));
                        part.Add(wordsEN[2]);
                        minuteIdx = 0;
                    }
                    else
                    {
                        minute = 60 - minute;
                        part.Add(minute.ToWords(CultureInfo.GetCultureInfo("en-US")).ToLowerInvariant());
                        part.Add(wordsEN[1] + (minute == 1 ? "" : "s"));
                        part.Add(wordsEN[3]);
                        minuteIdx = 0;
                    }
                }

            }
            return part;
        }

        /// <summary>
        /// The sentence is first converted by GetSayableEquivalent. The result is the playback id,
        /// or -1 when playback was refused.
        /// </summary>
        public int Say(TimeSentence sentence, Action<int> CallbackStartPlay = null)
        {
            if (sentence == null)
            {
                throw new ArgumentNullException("sentence");
            }

            return SayInternal(sentence.GetSayableEquivalent(), CallbackStartPlay);
        }

        /// <summary>
        /// Holds the id of the last sentence started, or -1 before the first one. It is the only
        /// state this manager keeps between calls.
        /// </summary>
        int lastSayed = -1;
        /// <summary>
        /// A call made while the previous sentence is still playing is dropped rather than queued.
        /// Otherwise the new id is stored so the next call can be checked against it.
        /// </summary>
        private int SayInternal(TimeSentence sentence, Action<int> CallbackStartPlay)
        {
            if (NbrSoundMgr.IsStillPlayingSentence(lastSayed))
            {
                return -1;
            }
            return lastSayed = NbrSoundMgr.PlayNumberSentence(sentence, NbrSoundMgr.Option.TIME, CallbackStartPlay);
        }
    }

    public static class NumberTimeUtils
    {
        /// <summary>
        /// Splits on '.', ':', 'h' or 'H', so "14h30", "14:30" and "14.30" all give 14 and 30. Only
        /// the time matters, so the date is fixed. A missing minute part, a non-numeric part or an
        /// out-of-range hour or minute throws.
        /// </summary>
        public static DateTime ParseDateTime(string _time)
        {
            string[] time = _time.Split(new char[] { '.', ':', 'h', 'H' }, StringSplitOptions.RemoveEmptyEntries);
            int hour = int.Parse(time[0]);
            int minute = int.Parse(time[1]);
            return new DateTime(2000, 1, 1, hour, minute, 0);
        }

        /// <summary>
        /// For example, "10:00+0:45-0:15" gives the times 10:00, 0:45 and 0:15 with signs +1, +1
        /// and -1. The first time always gets +1, and each later one takes the sign that came
        /// before it.
        /// </summary>
        public static List<SignedDateTime> ParseSignedDateTimes(string _times)
        {
            string[] times = _times.Split(new char[] { '+', '-' }, StringSplitOptions.RemoveEmptyEntries);

            var signs = new List<int> { 1 }; // first time is always positive
            foreach (var c in _times)
            {
                if (c == '+')
                {
                    signs.Add(1);
                }
                if (c == '-')
                {
                    signs.Add(-1);
                }
            }

            // Same indices in signs and times correspond to the same sign and datetime
            return times.Select(ParseDateTime).Select((time, i) => new SignedDateTime { dateTime = time, sign = signs[i] }).ToList();
        }

        /// <summary>
        /// An empty list gives default(DateTime). Otherwise it starts from the first time, whose
        /// sign is ignored, and adds or subtracts each later time of day. For example, 10:00 + 0:45
        /// - 0:15 gives 10:30. Sums past midnight move into the next date, so 23:30 + 1:00 gives
        /// 00:30 on the following day.
        /// </summary>
        public static DateTime GetDateTime(List<SignedDateTime> signedTimes)
        {
            DateTime result = default(DateTime);

            if (signedTimes.Count <= 0)
            {
                return result;
            }

            result = signedTimes[0].dateTime;
            for (int i = 1; i < signedTimes.Count; ++i)
            {
                result = signedTimes[i].sign < 0 ? result.AddTicks(-signedTimes[i].dateTime.TimeOfDay.Ticks)
                    : result.AddTicks(signedTimes[i].dateTime.TimeOfDay.Ticks);
            }
            return result;
        }
    }

}
