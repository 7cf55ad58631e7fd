/*
 * Runs a simulated clock and publishes each date-time field through events so dials can follow it.
 * The current time is an anchor DateTime plus the Time.time seconds elapsed since the anchor was
 * taken. FixedUpdate recomputes it, and UpdateTime raises only the events whose fields changed. In
 * continuous mode the values carry fractions, so needles move smoothly. Start pushes the first
 * values through SetTime, and RefreshTimer replays them.
 */
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Time_Sandbox {
public class TimeMgrWithEvent : MonoBehaviour{

    /// <summary>
    /// Continuous mode also re-sends both day-count events on every update instead of only when the
    /// year or month changes.
    /// </summary>
    [SerializeField]
    bool continuous = true;

    [Header("Init")]
    [SerializeField]
    bool initWithCurrentTime = true;
    [SerializeField]
    int year = 1900;
    [SerializeField]
    int month = 1;
    [SerializeField]
    int day = 1;
    [SerializeField]
    int hour = 00;
    [SerializeField]
    int minute = 00;
    [SerializeField]
    int second = 00;
    [SerializeField]
    int millisecond = 00;

    /// <summary>
    /// The clock reads timeAtLastUnpause plus (Time.time - timer) seconds; Time.time is scaled game
    /// time, so Time.timeScale speeds or slows the clock.
    /// </summary>
    DateTime timeAtLastUnpause;
    float timer;

    DateTime time;
    public DateTime CurrentTime { get { return time; } }
    
    /// <summary>
    /// Starts false, so a morning start raises switchedAMPM once on the first update, while an
    /// afternoon start raises nothing.
    /// </summary>
    bool lastTimeWasAM;
    public bool IsAM { get { return CurrentTime.Hour < 12; } }

    public bool IsPaused { get; private set; }

    #region Event
    public delegate void EventType(float _newValue);
    public event EventType passedYear;
    public event EventType passedMonth;
    public event EventType passedDay;
    public event EventType passedHour;
    public event EventType passedMinute;
    public event EventType passedSecond;

    public event EventType changeDayNumberForTheMonth;
    public event EventType changeDayNumberForTheYear;

    public delegate void EventType2();
    public event EventType2 switchedAMPM;
    #endregion

    public void Pause() {
        // Only stops FixedUpdate; CurrentTime keeps its last computed value.
        IsPaused = true;
    }

    public void Unpause() {
        if(IsPaused == false) {
            return;
        }
        // Re-anchors at the frozen time so the paused span is not counted.
        timeAtLastUnpause = time;
        timer = Time.time;
        IsPaused = false;
    }

    private void Awake() {
        time = timeAtLastUnpause = initWithCurrentTime ? DateTime.Now : new DateTime(year, month, day, hour, minute, second, millisecond);
    }

    private void Start() {
        // Elapsed time counts from Start, not from scene load.
        timer = Time.time;
        SetTime(time);
    }

    private void FixedUpdate() {
        if(IsPaused == false) {
            // Recomputed from the anchor each step, so rounding never builds up across steps.
            UpdateTime(timeAtLastUnpause.AddSeconds(Time.time - timer), false);
        }
    }

    public DateTime GetExactTime() {
        // This ignores IsPaused, so while paused it keeps moving ahead of CurrentTime; nothing is
        // stored and no event fires.
        return timeAtLastUnpause.AddSeconds(Time.time - timer);
    }
    
    void UpdateTime(DateTime _newTime, bool _forceRefresh) {
        // Read before time is replaced so each field can be compared with its previous value.
        DateTime oldTime = CurrentTime;
        time = _newTime;

        if(!continuous) {
            if(oldTime.Year != _newTime.Year || _forceRefresh) {
                if(changeDayNumberForTheYear != null) {
                    // The day counts go out before the positions so listeners can rescale first;
                    // 2024 gives 366.
                    changeDayNumberForTheYear(DateTime.IsLeapYear(_newTime.Year) ? 366 : 365);
                }
                if(passedYear != null) {
                    passedYear(_newTime.Year);
                }
            }
            if(oldTime.Month != _newTime.Month || _forceRefresh) {
                if(changeDayNumberForTheMonth != null) {
                    changeDayNumberForTheMonth(DateTime.DaysInMonth(_newTime.Year, _newTime.Month));
                }
                if(passedMonth != null) {
                    passedMonth(_newTime.Month);
                }
            }
            if(passedDay != null && (oldTime.Day != _newTime.Day || _forceRefresh)) { passedDay(_newTime.Day); }
            if(passedHour != null && (oldTime.Hour != _newTime.Hour || _forceRefresh)) { passedHour(_newTime.Hour); }
            if(passedMinute != null && (oldTime.Minute != _newTime.Minute || _forceRefresh)) { passedMinute(_newTime.Minute); }
            if(passedSecond != null && (oldTime.Second != _newTime.Second || _forceRefresh)) { passedSecond(_newTime.Second); }
        } else {
            if (changeDayNumberForTheYear != null) {
                changeDayNumberForTheYear(DateTime.IsLeapYear(_newTime.Year) ? 366 : 365);
            }
            if (changeDayNumberForTheMonth != null) {
                changeDayNumberForTheMonth(DateTime.DaysInMonth(_newTime.Year, _newTime.Month));
            }
            if(passedYear != null) {
                if(((oldTime.Year != _newTime.Year || oldTime.Month != _newTime.Month) || _forceRefresh)) {
                    // The year's fraction is the hour over 12: hour 6 of 2024 sends 2024.5.
                    float year12 = (float)_newTime.Hour / 12f;
                    passedYear(_newTime.Year + year12);
                }
            }
            if( passedMonth != null) {
                if(((oldTime.Month != _newTime.Month || oldTime.Day != _newTime.Day) || _forceRefresh)) {
                    float _daysInMonth = (float)DateTime.DaysInMonth(_newTime.Year, _newTime.Month);
                    // 15 March gives 3 + 15/31, about 3.48.
                    float monthToDays = (float)_newTime.Day / _daysInMonth;
                    passedMonth(_newTime.Month + monthToDays);
                }
            }
            if( passedDay != null) {
                if(((oldTime.Day != _newTime.Day  || oldTime.Hour != _newTime.Hour) || _forceRefresh)) {
                    float _hoursInDay = 24f;
                    // Day 10 at 06:00 sends 10.25.
                    float dayToHour = (float)_newTime.Hour / _hoursInDay;
                    passedDay(_newTime.Day + dayToHour);
                }
            }
            if(passedHour != null) {
                if(((oldTime.Hour != _newTime.Hour || oldTime.Minute != _newTime.Minute) || _forceRefresh)) {
                    float _minutesInHour = 60f;
                    // Seconds are left out here, unlike in SetTime, so 14:30 sends 14.5 and the
                    // value steps once a minute.
                    float hourToMinutes = (float)_newTime.Minute / _minutesInHour;
                    passedHour(_newTime.Hour + hourToMinutes);
                }
            }
            if( passedMinute != null) {
                if(((oldTime.Minute != _newTime.Minute || oldTime.Second != _newTime.Second) || _forceRefresh)) {
                    float _secondsInMinutes = 60f;
                    // Minute 20 at second 30 sends 20.5.
                    float minuteToSeconds = (float)_newTime.Second / _secondsInMinutes;
                    passedMinute(_newTime.Minute + minuteToSeconds);
                }
            }
            if(passedSecond != null && (oldTime.Second != _newTime.Second || _forceRefresh)) { passedSecond(_newTime.Second); }
        }
        // XOR is true only when the half of the day differs from the last one seen, so
        // switchedAMPM fires once per crossing.
        if(lastTimeWasAM ^ IsAM) {
            lastTimeWasAM = IsAM;
            if(switchedAMPM != null) { switchedAMPM(); }
        }
    }

    public void SetTime(DateTime _newTime) {
        // Every subscribed event fires whether or not its field changed, and time is stored only
        // afterwards, so listeners reading CurrentTime during these calls see the previous value.
        // The anchor is not moved, so while running the next FixedUpdate replaces the new time.
        if (changeDayNumberForTheYear != null) {
            changeDayNumberForTheYear(DateTime.IsLeapYear(_newTime.Year) ? 366 : 365);
        }
        if (changeDayNumberForTheMonth != null) {
            changeDayNumberForTheMonth(DateTime.DaysInMonth(_newTime.Year, _newTime.Month));
        }
        if(continuous) {
            if(passedYear != null) {
                float year12 = (float)_newTime.Hour / 12f;
                passedYear(_newTime.Year + year12);
            }
            if(passedMonth != null) {
                float _daysInMonth = (float)DateTime.DaysInMonth(_newTime.Year, _newTime.Month);
                float _monthToDaysConverter = (float)_newTime.Day / _daysInMonth;
                passedMonth(_newTime.Month + _monthToDaysConverter);
            }
            if(passedDay != null) {
                float _hoursInDay = 24f;
                float _dayToHoursConverter = (float)_newTime.Hour / _hoursInDay;
                passedDay(_newTime.Day + _dayToHoursConverter);
            }
            if(passedHour != null) {
                float _minutesInHour = 60f;
                float _secondsInHours = 3600f;
                // 14:30:36 gives 14 + 0.5 + 0.01 = 14.51.
                float _hoursToSecondsConverter = (_newTime.Minute / _minutesInHour) + (_newTime.Second / _secondsInHours);
                passedHour(_newTime.Hour + _hoursToSecondsConverter);
            }
            if(passedMinute != null) {
                float _secondInMinute = 60f;
                float _minuteToSecondsConverter = (float)_newTime.Second / _secondInMinute;
                passedMinute(_newTime.Minute + _minuteToSecondsConverter);
            }
            if(passedSecond != null) { passedSecond(_newTime.Second); }
        } else {
            if(passedYear != null) { passedYear(_newTime.Year); }
            if(passedMonth != null) { passedMonth(_newTime.Month); }
            if(passedDay != null) { passedDay(_newTime.Day); }
            if(passedHour != null) { passedHour(_newTime.Hour); }
            if(passedMinute != null) { passedMinute(_newTime.Minute); }
            if (passedSecond != null) { passedSecond(_newTime.Second); }
        }
        time = _newTime;
        if (lastTimeWasAM ^ IsAM) {
            lastTimeWasAM = IsAM;
            if (switchedAMPM != null) { switchedAMPM(); }
        }
    }

    public void RefreshTimer() {
        // Forces all events to fire again with the current time, for listeners that were added
        // late.
        UpdateTime(IsPaused ? time : timeAtLastUnpause.AddSeconds(Time.time - timer), true);
    }
}
}
