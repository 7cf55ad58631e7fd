/*
 * Runs the time sandbox. A TimeMgrWithEvent on the same object is the clock, and child TimeViews
 * subscribe to its per-fragment events to redraw. Dragging needle handles pauses the clock and
 * sets it from the needle angle. ComputeConfig stores rounding, variation and 12/24 settings that
 * StartInternal then uses while it links displayers, interactions and the 12/24 button to the
 * clock. Displayed times go through RoundTime. Each hour or minute event rebuilds a coloured
 * sentence that SayDisplayedTime can later speak.
 */
using System;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.NumberSound;
using TalreLin.School.Activities.Time_MiniGame.View.DateTime;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using VALROVIA;
using VALROVIA.Core;
using VALROVIA.Glocalization;


namespace TalreLin.School.Activities.Time_Sandbox
{
    /// <summary>
    /// A Sandbox where you can look at your watch and learn how can you refer a precise
    /// time in a day.
    /// </summary>
    [RequireComponent(typeof(TimeMgrWithEvent))]
    public class TimeSandboxManager : ActivitySandboxController<TimeSandboxConfig>
    {
        /// <summary>
        /// The type of approximation there is on the time displayed
        /// </summary>
        public enum TimeRoundType
        {
            None,
            FiveMin,
            HalfHour
        }
        private TimeRoundType roundType;
        /// <summary>
        /// Whether the minute needle is shown; setting it through DisplayedMinute also moves active
        /// rounding between FiveMin (shown) and HalfHour (hidden).
        /// </summary>
        private bool displayedMinute = true;

        private bool quarterVariation;

        private bool negativeVariation;

        [SerializeField] private TimeDigitMapper hourMapper;
        [SerializeField] private TimeDigitMapper minuteMapper;

        [SerializeField] private GameObject digitalTimeDisplayer;

        [SerializeField] private Text sayerText;

        [SerializeField] private Color32 hourColor;
        [SerializeField] private Color32 minuteColor;
        [SerializeField] private Color32 neutralColor;
        private string hourColorStr;
        private string minuteColorStr;
        private string neutralColorStr;

        private NumberTimeManager nbrTime;
        private TimeMgrWithEvent clock;

        /// <summary>
        /// When true, the hour labels stay on 1-12 whatever the AM/PM state; SwitchDisplay flips it
        /// together with the 12/24 button.
        /// </summary>
        private bool forceMapTo12;
        /// <summary>
        /// Which label set hourMapper currently shows (true for 1-12), so RefreshHour remaps only
        /// when the set has to change.
        /// </summary>
        private bool lastMappedIs12 = true;

        /// <summary>
        /// Rebuilt on every hour or minute event; SayDisplayedTime copies it to saidSentence so the
        /// sentence being spoken, and its Count, stay fixed if a new one is built during speech.
        /// </summary>
        private TimeSentence lastSentence;

        private TimeSentence saidSentence;

        [SerializeField] private Animator anim;

        [SerializeField] private NeedleHider minuteHider;

        private bool DisplayedMinute
        {
            get { return displayedMinute; }
            set
            {
                // Rounding changes only when it is already on; with None, hiding the minute needle
                // leaves the time unrounded.
                if (roundType != TimeRoundType.None)
                {
                    roundType = value ? TimeRoundType.FiveMin : TimeRoundType.HalfHour;
                }

                displayedMinute = value;
            }
        }

        [SerializeField] private Switch12_24 btn12_24;

        [SerializeField] private QuadrantLocalizator quadrantSayable;

        [Inject] private TeacherMode teacherMode;

        [Inject] private LocaleManager localeManager;

        /// <summary>
        /// The initialiser of the sandbox you want to init
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();

            // The clock is fetched before any linking because every Link method subscribes to its
            // events.
            clock = GetComponent<TimeMgrWithEvent>();

            nbrTime = new NumberTimeManager();

            // The hex colour strings are built before linking so they exist by the time any
            // sayText handler joins a sentence.
            hourColorStr = hourColor.ToHexa(true);
            minuteColorStr = minuteColor.ToHexa(true);
            neutralColorStr = neutralColor.ToHexa(true);

            LinkAllDisplayers();
            LinkAllInteractions();
            LinkAllQuadrants();

            // Runs after linking so rounding matches the minute needle's visibility before the
            // first refresh.
            InitRounding();

            clock.RefreshTimer();

            quadrantSayable.Init();
            // The quadrant labels use the same variation flags that ComputeConfig read for the
            // spoken sentence.
            quadrantSayable.IsUsingQuarterVariation = quarterVariation;
            quadrantSayable.IsNegative = negativeVariation;

            // Chooses the hour labels for the current AM/PM state before the user touches
            // anything.
            RefreshHour();
        }


        public override void ComputeConfig(TimeSandboxConfig config)
        {
            // Copies the typed config into the fields that StartInternal, rounding and the
            // sentence builder read.
            base.ComputeConfig(config);
            digitalTimeDisplayer.SetActive(config.DisplayDigitalTime);
            roundType = config.Rounding;
            quarterVariation = config.UseQuarterVariation;
            negativeVariation = config.UseNegativeVariation;

            // forceMapTo12 starts equal to the button's initial mode, and SwitchDisplay flips it,
            // so the two stay in step.
            forceMapTo12 = config.StartWith12;
            InitMode12(config.StartWith12);
            ShowButton_12_24(config.ShowButton_12_24);
        }
        public DateTime GetRoundedClock()
        {
            // The exact clock time passed through the current rounding, which is the same time the
            // digits and the sentence show.
            return RoundTime(clock.GetExactTime());
        }


        #region Link

        private void LinkAllQuadrants()
        {
            // Starts on 1-12 labels, matching the initial true value of lastMappedIs12.
            hourMapper.Remap1_12();

            btn12_24.Remap12 += Remap12;
            btn12_24.Remap24 += RefreshHour; 
            btn12_24.SwitchDisplay += SwitchDisplay;

            clock.switchedAMPM += RefreshHour;
        }

        private void Remap12()
        {
            lastMappedIs12 = true;
            hourMapper.Remap1_12();
        }

        private void SwitchDisplay()
        {
            forceMapTo12 = !forceMapTo12;
        }

        public bool GetforceMapTo12()
        {
            return forceMapTo12;
        }

        public bool DisplayIs12()
        {
            return btn12_24.Is12;
        }

        private void RefreshHour()
        {
            // In forced 12-hour mode the labels are only set back to 1-12 if needed, and AM/PM is
            // ignored.
            if (forceMapTo12)
            {
                if (!lastMappedIs12)
                {
                    hourMapper.Remap1_12();
                    lastMappedIs12 = true;
                }
                return;
            }

            bool currentIsAM = clock.IsAM;
            // XOR is true only when the labels shown disagree with the clock. For example, 1-12
            // labels with a PM clock switch to 13-24, and 13-24 labels with an AM clock switch
            // back to 1-12.
            if (currentIsAM ^ lastMappedIs12)
            {
                lastMappedIs12 = currentIsAM;
                if (currentIsAM)
                {
                    hourMapper.Remap1_12();
                }
                else
                {
                    hourMapper.Remap13_24();
                }
            }
        }

        /// <summary>
        /// Link all element that displays a time or a part of a time to the clock
        /// </summary>
        private void LinkAllDisplayers()
        {
            // Each child TimeView adds the handler for its own fragment to the matching clock
            // event; a view whose getter returns null adds nothing, because combining with a null
            // delegate leaves the event unchanged.
            foreach (TimeView view in GetComponentsInChildren<TimeView>())
            {
                switch (view.TimeFragment)
                {
                    case TimeFragmentType.Year:
                        clock.passedYear += view.GetChangeValueFunction();
                        break;
                    case TimeFragmentType.Month:
                        clock.passedMonth += view.GetChangeValueFunction();
                        break;
                    case TimeFragmentType.Day:
                        clock.passedDay += view.GetChangeValueFunction();
                        break;
                    case TimeFragmentType.Hour:
                        // Hour DigitViews round with RoundHour and switch between 12h and 24h
                        // display along with the button.
                        if (view is DigitView)
                        {
                            (view as DigitView).Round = RoundHour;
                            btn12_24.SwitchDisplay += (view as DigitView).Toggle12H;
                        }
                        clock.passedHour += view.GetChangeValueFunction();
                        break;
                    case TimeFragmentType.Minute:
                        if (view is DigitView)
                        {
                            (view as DigitView).Round = RoundMinute;
                        }
                        clock.passedMinute += view.GetChangeValueFunction();
                        break;
                    case TimeFragmentType.Second:
                        clock.passedSecond += view.GetChangeValueFunction();
                        break;
                    default: break;
                }

                clock.changeDayNumberForTheMonth += view.GetChangeDayNumberInMonthFunction();
                clock.changeDayNumberForTheYear += view.GetChangeDayNumberInYearFunction();

                // These subscriptions sit inside the loop, so each view adds another sayText
                // handler to the hour and minute events and another RefreshTimer handler to the
                // button.
                TimeMgrWithEvent.EventType sayText = ( unused) =>
                {
                    NumberTimeManager.Style style = NumberTimeManager.Style.Default;
                    // Flags combine bitwise; with both options on, the style is
                    // UseQuarterVariation together with Remaining.
                    if (quarterVariation)
                        style |= NumberTimeManager.Style.UseQuarterVariation;
                    if (negativeVariation)
                        style |= NumberTimeManager.Style.Remaining;

                    // The sentence is built from the rounded time, so it says the same time the
                    // rounded digits show.
                    lastSentence = nbrTime.GetTime(RoundTime(clock.CurrentTime),
                                                   localeManager.CurrentLocaleUI.CultureInfo, style);
                    sayerText.text = lastSentence.Join(hourColorStr, minuteColorStr, neutralColorStr, true);
                };


                clock.passedHour+= sayText;
                clock.passedMinute += sayText;

                btn12_24.SwitchDisplay += clock.RefreshTimer;
            }
        }

        /// <summary>
        /// Link all element a Caretaker can use to a reaction
        /// </summary>
        private void LinkAllInteractions()
        {
            // Every TimeWheelHandle child gets the same three drag handlers; the handle passed in
            // tells them which needle moved.
            foreach (TimeWheelHandle handle in GetComponentsInChildren<TimeWheelHandle>())
            {
                handle.DragStart += NeedleDragStart;
                handle.Drag += NeedleDrag;
                handle.DragEnd += NeedleDragEnd;
            }
            // Hiding or showing the minute needle goes through DisplayedMinute, which moves active
            // rounding between HalfHour and FiveMin.
            minuteHider.Callback = (b) =>
            {
                DisplayedMinute = b;
            };
        }

        private void NeedleDragStart(TimeWheelHandle handle, float angle)
        {
            // Pausing stops the clock from moving the needle while the finger holds it.
            clock.Pause();
        }

        private void NeedleDrag(TimeWheelHandle handle, float angle)
        {
            // The handle's object must carry a NeedleView for its fragment; dividing by 360 turns
            // degrees into a fraction of a full turn.
            TimeFragmentType type = handle.transform.GetComponent<NeedleView>().TimeFragment;
            clock.SetTime(GetTimeByPercent(clock.CurrentTime, type, angle / 360f));
        }

        private void NeedleDragEnd(TimeWheelHandle handle, float angle)
        {
            TimeFragmentType type = handle.transform.GetComponent<NeedleView>().TimeFragment;
            clock.SetTime(GetTimeByPercent(clock.CurrentTime, type, angle / 360f));
            // Resetting to mid-dial keeps the next drag from seeing a false wrap against the last
            // angle of this one.
            lastPercent = .5;
            clock.Unpause();
        }

        /// <summary>
        /// Dial fraction of the previous drag step, kept in [0, 1), used to detect the needle
        /// crossing the top of the dial.
        /// </summary>
        private double lastPercent = 0.5;

        private DateTime GetTimeByPercent(DateTime _currentTime, TimeFragmentType _fragment, double _percent)
        {
            // A jump from above 0.75 to below 0.25 means the needle crossed the top going forward,
            // so the next larger unit goes up by one. For example, a minute needle going from 0.95
            // to 0.02 adds an hour. The opposite jump below counts as crossing the top going back.
            if (lastPercent > 0.75 && _percent < 0.25)
            {
                switch (_fragment)
                {
                    case TimeFragmentType.Month:
                        _currentTime = _currentTime.AddYears(1);
                        break;
                    case TimeFragmentType.Day:
                        _currentTime = _currentTime.AddMonths(1);
                        break;
                    // The hour dial covers 12 hours, so the fraction is stretched over a 0-2 day.
                    // Crossing forward at 10:00 turns 0.05 into 1.05, which gives 12.6 h, that is
                    // 12:36. Crossing forward at 23:00 moves to the next day with -0.95, which the
                    // recursive step raises back to 0.05 and turns into 00:36.
                    case TimeFragmentType.Hour:
                        if (_currentTime.Hour > 12)
                        {
                            _currentTime = _currentTime.AddDays(1);
                            _percent--;
                        }
                        else _percent++;
                        break;
                    case TimeFragmentType.Minute:
                        _currentTime = _currentTime.AddHours(1);
                        break;
                    case TimeFragmentType.Second:
                        _currentTime = _currentTime.AddMinutes(1);
                        break;
                    default: break;
                }
            }
            else if (lastPercent < 0.25 && _percent > 0.75)
            {
                switch (_fragment)
                {
                    case TimeFragmentType.Month:
                        _currentTime = _currentTime.AddYears(-1);
                        break;
                    case TimeFragmentType.Day:
                        _currentTime = _currentTime.AddMonths(-1);
                        break;
                    case TimeFragmentType.Hour:
                        // Crossing back at 10:00 moves to the previous day and turns 0.95 into
                        // 1.95, which gives 23.4 h, that is 23:24. Crossing back at 15:00 turns
                        // 0.95 into -0.05, which the recursive step lifts to 0.95, giving 11:24 on
                        // the same day.
                        if (_currentTime.Hour < 12)
                        {
                            _currentTime = _currentTime.AddDays(-1);
                            _percent++;
                        }
                        else _percent--;
                        break;
                    case TimeFragmentType.Minute:
                        _currentTime = _currentTime.AddHours(-1);
                        break;
                    case TimeFragmentType.Second:
                        _currentTime = _currentTime.AddMinutes(-1);
                        break;
                    default: break;
                }
            }


            // The hour fraction may have been pushed outside [0, 1), so only its part within one
            // turn is kept. For example, 1.05 becomes 0.05, and -0.95 gets n = -1 and also becomes
            // 0.05.
            if (_fragment == TimeFragmentType.Hour)
            {
                lastPercent = _percent;

                int n = (int)lastPercent;
                if (lastPercent < 0)
                    n--;

                lastPercent -= n;
            }
            else
            {
                lastPercent = _percent;
            }

            return GetTimeByPercentRecursive(_currentTime, _fragment, _percent);
        }

        /// <summary>
        /// Converts a dial fraction into this fragment's unit, keeps the whole part and passes the
        /// remainder down to the next smaller fragment. For example, a minute fraction of 0.5 gives
        /// 30 minutes and a remainder of 0, so the seconds become 0.
        /// </summary>
        private DateTime GetTimeByPercentRecursive(DateTime _currentTime, TimeFragmentType _fragment, double _percent)
        {
            // In the afternoon one full turn is added so a 12-hour dial lands in 12-23. For
            // example, at 15:00 a fraction of 0.25 becomes 1.25, which gives hour 15.
            if (_fragment == TimeFragmentType.Hour && _currentTime.Hour >= 12 && _percent <= 1)
                _percent += 1;

            DateTime timeReturn = _currentTime;
            int year = _currentTime.Year;
            int month = _currentTime.Month;
            int day = _currentTime.Day;
            int hour = _currentTime.Hour;
            int minute = _currentTime.Minute;
            int second = _currentTime.Second;

            switch (_fragment)
            {
                case TimeFragmentType.Year:
                    // The year is not taken from the fraction; the same fraction is used as the
                    // month fraction.
                    timeReturn = GetTimeByPercentRecursive(new DateTime(year, month, day, hour, minute, second),
                                                           TimeFragmentType.Month,
                                                           _percent);
                    break;
                case TimeFragmentType.Month:
                    double percentTemp = _percent * 12;
                    month = (int)percentTemp;
                    _percent = percentTemp - month;

                    timeReturn = GetTimeByPercentRecursive(new DateTime(year, month, day, hour, minute, second),
                                                           TimeFragmentType.Day,
                                                           _percent);
                    break;
                case TimeFragmentType.Day:
                    percentTemp = _percent * DateTime.DaysInMonth(year, month);
                    day = (int)percentTemp;
                    _percent = percentTemp - day;
                    timeReturn = GetTimeByPercentRecursive(new DateTime(year, month, day, hour, minute, second),
                                                           TimeFragmentType.Hour,
                                                           _percent);
                    break;
                case TimeFragmentType.Hour:
                    percentTemp = _percent * 12;
                    hour = (int)percentTemp;
                    _percent = percentTemp - hour;
                    timeReturn = GetTimeByPercentRecursive(new DateTime(year, month, day, hour, minute, second),
                                                           TimeFragmentType.Minute,
                                                           _percent);
                    break;
                case TimeFragmentType.Minute:
                    percentTemp = _percent * 60;
                    minute = (int)percentTemp;
                    _percent = percentTemp - minute;
                    timeReturn = GetTimeByPercentRecursive(new DateTime(year, month, day, hour, minute, second),
                                                           TimeFragmentType.Second,
                                                           _percent);
                    break;
                case TimeFragmentType.Second:
                    // Seconds are truncated, so a remainder of 0.999 gives 59 and never 60.
                    second = (int)(_percent * 60);

                    timeReturn = new DateTime(year, month, day, hour, minute, second);
                    break;
            }

            return timeReturn;
        }
        #endregion

        #region Tools


       

        /// <summary>
        /// Turns on the speaking animation and speaks the snapshot; the callback turns it off once
        /// the reported index reaches the sentence's Count.
        /// </summary>
        public void SayDisplayedTime()
        {
            anim.SetBool("Speaking", true);
            saidSentence = lastSentence;
            nbrTime.Say(saidSentence, (idx) =>
            {
                if (idx >= saidSentence.Count)
                {
                    anim.SetBool("Speaking", false);
                }
            });
        }

        

        /// <summary>
        /// Because of operator precedence, .5f * 5f adds 2.5 before the integer divide, which
        /// rounds to the nearest 5. For example, 37.4 gives 39.9, which becomes 35, and 57.6 gives
        /// 60, which wraps to 0. HalfHour adds 15 instead, so 44 gives 30 and 45 wraps to 0.
        /// </summary>
        private int RoundMinute(float _value)
        {
            switch (roundType)
            {
                case TimeRoundType.None: return (int)_value;
                case TimeRoundType.FiveMin:
                {
                    int res = (int)(_value + .5f * 5f) / 5 * 5;
                    return res == 60 ? 0 : res;
                }
                case TimeRoundType.HalfHour:
                {
                    int res = (int)(_value + .5f * 30f) / 30 * 30;
                    return res == 60 ? 0 : res;
                }
            }
            return (int)_value;
        }

        /// <summary>
        /// The value is hours with a fraction. The hour is rounded up exactly where RoundMinute
        /// wraps to 0: at 45 minutes or more (0.75 h) for HalfHour, and at 57.5 minutes or more
        /// (115/60/2 ≈ 0.958 h) for FiveMin. A result of 24 wraps to 0.
        /// </summary>
        private int RoundHour(float _value)
        {
            int res = (int)_value;
            float decimalpart = _value - res;

            switch (roundType)
            {
                case TimeRoundType.None: return res;
                case TimeRoundType.HalfHour:
                    res = (decimalpart >= .25f + .5f) ? res + 1 : res;
                    return res == 24 ? 0 : res;
                case TimeRoundType.FiveMin:
                    res = (decimalpart >= ((115f / 60f) / 2f)) ? res + 1 : res;
                    return res == 24 ? 0 : res;
            }
            return res;
        }

        /// <summary>
        /// Hour and minute are rounded separately from the same instant, and seconds are kept as
        /// they are.
        /// </summary>
        private DateTime RoundTime(DateTime _t)
        {
            int hour = _t.Hour;
            return new DateTime(_t.Year,
                _t.Month,
                _t.Day,
                RoundHour(hour + _t.Minute / 60f + _t.Second / (60f * 60f)),
                RoundMinute(_t.Minute + _t.Second / 60f),
                _t.Second);
        }

        /// <summary>
        /// Switching rounding on starts at FiveMin and then reapplies DisplayedMinute, so a hidden
        /// minute needle gives HalfHour instead.
        /// </summary>
        private void ToggleHidden()
        {
            if(roundType == TimeRoundType.None)
            {      
                roundType = TimeRoundType.FiveMin;
                DisplayedMinute = displayedMinute;
            }
            else
                roundType = TimeRoundType.None;
        }

        /// <summary>
        /// Only FiveMin from config is kept, then moved to HalfHour if the minute needle is hidden;
        /// any other value becomes None.
        /// </summary>
        private void InitRounding()
        {
            if (roundType == TimeRoundType.FiveMin)
            {
                DisplayedMinute = displayedMinute;
            }
            else
                roundType = TimeRoundType.None;
        }

        private void ShowButton_12_24(bool showButton_12_24)
        {
            btn12_24.gameObject.SetActive(showButton_12_24);
        }
        private void InitMode12(bool is_12First)
        {
            // The button and every hour DigitView start in the same 12h or 24h mode.
            btn12_24.Init(is_12First);
            foreach (TimeView view in GetComponentsInChildren<TimeView>())
            {
                if (view.TimeFragment == TimeFragmentType.Hour)
                {
                    if (view is DigitView)
                    {
                        (view as DigitView).Set12HoursMode(is_12First);
                    }
                }
            }
        }

        #endregion
    }
}
