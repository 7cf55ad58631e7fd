using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Misc
{
    /// <summary>
    /// Class to control the chopper animation that moves along the screen according to the day-night change and the time it takes for night or day.
    /// </summary>
    public class ChopperAnimator : MonoBehaviour
    {
        readonly List<SpriteRenderer> helices = new List<SpriteRenderer>();
        [SerializeField] private DateTimeManager dateTimeManager;
        [SerializeField] private SkySunAndMoon skySundAndMoon;
        private GameObject chopper;
        private GameObject lights;
        [SerializeField] private Vector3 startPosition;
        [SerializeField] private Vector3 endPosition;
        /// <summary>
        /// Each start time pairs with the end time at the same index, so endTimes needs at least as
        /// many entries. x, y and z are hours, minutes and seconds.
        /// </summary>
        [SerializeField] private List<Vector3> startTimes;
        [SerializeField] private List<Vector3> endTimes;
        private Vector3 target;

        public void Start()
        {
            chopper = GameObject.Find("Vehicule-Helico");
            lights = chopper.transform.FindInChildren("HelicoLights").gameObject;
            helices.Add(chopper.transform.FindInChildren("Vehicule-Helico1").GetComponent<SpriteRenderer>());
            helices.Add(chopper.transform.FindInChildren("Vehicule-Helico2").GetComponent<SpriteRenderer>());
            helices.Add(chopper.transform.FindInChildren("Vehicule-Helico3").GetComponent<SpriteRenderer>());
        }

        /// <summary>
        /// It gets the current time and finds out where the time is for the chopper.
        /// Lights are turned on during the night. And it is animated with the helices in order.
        /// </summary>
        public void Update()
        {
            System.DateTime dt = dateTimeManager.GetDateTime();
            System.TimeSpan ts = dt.TimeOfDay;
            int count = 0;
            bool found = false;
            System.TimeSpan startTime = new System.TimeSpan();
            System.TimeSpan endTime = new System.TimeSpan();
            foreach(Vector3 time in startTimes)
            {
                startTime = GetTimeSpan(time);
                endTime = GetTimeSpan(endTimes[count]);
                // The first matching window wins; later overlapping windows are ignored.
                if (DateTimeUtil.TimeBetween(dt, startTime, endTime))
                {
                    found = true;
                    break;
                }
                count++;
            }
            if(found)
            {
                chopper.SetActive(true);

                // This is the fraction of the window that has passed. For a 10:00–10:30 window at
                // 10:15 it is 0.5.
                float amount = (float)((ts - startTime).TotalSeconds / (endTime - startTime).TotalSeconds);
                target = Vector3.Lerp(startPosition, endPosition, amount);
                // Each frame moves 80% of the way to the target, which smooths jumps when the
                // clock is dragged.
                chopper.transform.localPosition = Vector3.Lerp(target, chopper.transform.localPosition, 0.2f);
                // The lights are on whenever the daylight level is below 1.
                lights.SetActive(skySundAndMoon.GetDayLightLevel() < 1);
                // Only one rotor sprite is shown, chosen by the time of day in milliseconds modulo
                // the sprite count.
                int item = (int)ts.TotalMilliseconds % helices.Count;
                int i = 0;
                foreach (SpriteRenderer helice in helices)
                {
                    helice.gameObject.SetActive(i == item);
                    i++;
                }
            }
            else
            {
                chopper.SetActive(false);
            }
        }

        //The argument is expected as a vector3, it becomes the object TimeSpan from the time.
        private System.TimeSpan GetTimeSpan(Vector3 time) { return new System.TimeSpan((int)time.x, (int)time.y, (int)time.z); }
    }
}
