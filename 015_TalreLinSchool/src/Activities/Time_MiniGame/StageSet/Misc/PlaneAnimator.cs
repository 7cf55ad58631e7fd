/*
 * Flies the plane during configured daily time windows. Each Update finds the first start/end pair
 * containing the current time and places the plane between startPosition and endPosition by the
 * fraction of that window elapsed. Its lights are on whenever SkySunAndMoon reports less than full
 * daylight. Outside every window the plane is hidden.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo;
using TalreLin.School.Activities.Time_MiniGame.DateTime;


namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Misc
{
    public class PlaneAnimator : MonoBehaviour
    {
        [SerializeField]
        private DateTimeManager dateTimeManager;

        [SerializeField]
        private SkySunAndMoon skySundAndMoon;

        private GameObject plane;

        private GameObject lights;

        [SerializeField]
        private Vector3 startPosition;

        [SerializeField]
        private Vector3 endPosition;

        /// <summary>
        /// Each entry holds hours, minutes and seconds in x, y and z. Entries are matched by index
        /// with endTimes, which needs at least as many entries.
        /// </summary>
        [SerializeField]
        private List<Vector3> startTimes;

        [SerializeField]
        private List<Vector3> endTimes;

        private Vector3 target;

        public void Start()
        {
            plane = GameObject.Find("Vehicule-Avion");
            lights = plane.transform.FindInChildren("AvionLights", TransformExtension.SearchType.BreadthFirst).gameObject;
        }

        public void Update()
        {
            var now = dateTimeManager.GetDateTime();
            var timeOfDay = now.TimeOfDay;

            int i = 0;
            bool found = false;
            TimeSpan startTime = default(TimeSpan); ;
            TimeSpan endTime = default(TimeSpan);

            foreach (Vector3 time in startTimes)
            {
                startTime = GetTimeSpan(time);
                endTime = GetTimeSpan(endTimes[i]);

                if (now.TimeBetween(startTime, endTime))
                {
                    found = true;
                    break;
                }

                i++;
            }

            if (found)
            {
                plane.SetActive(true);

                // This is the fraction of the window elapsed: for a 10:00 to 10:10 window at
                // 10:05, it is 300 / 600 = 0.5.
                float lerp = (float)((timeOfDay - startTime).TotalSeconds / (endTime - startTime).TotalSeconds);

                target = Vector3.Lerp(startPosition, endPosition, lerp);

                // Keeps 80% of the target and 20% of the previous position, so the plane eases
                // toward its path instead of jumping.
                plane.transform.localPosition = Vector3.Lerp(target, plane.transform.localPosition, 0.2f);

                lights.SetActive(skySundAndMoon.GetDayLightLevel() < 1f);
            }
            else
            {
                plane.SetActive(false);
            }
        }

        private TimeSpan GetTimeSpan(Vector3 time)
        {
            return new TimeSpan((int)time.x, (int)time.y, (int)time.z);
        }

    }
}
