/*
 * Serializable record for one photo in the time mini-game, holding its texts, its image, an
 * optional screen location or scene target, and the date-time intervals in which taking it counts.
 * DateTimeAccepted combines the accepted and excluded interval lists, and exclusions win.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.PhotoMemory
{
    [Serializable]
    public class PhotoMemory
    {
        public string name;
        public Sprite image = null;
        public string description;
        public string unveiledDescription;

        [HideInInspector] public bool setDateTimeFromStart;
        [HideInInspector] public bool getDateTimeFromCurrentTime;

        public bool selected;
        public bool captured = false;

        /// <summary>
        /// Starts at the sentinel UndefinedVector3Value, so LocationDefined reports false until a
        /// real location is assigned.
        /// </summary>
        public Vector3 location = UndefinedVector3Value;
        public Vector3 locationOffset = new Vector3(0.0f, 0.0f, 0.0f);

        // in pixels
        public Vector2 locationBounds = new Vector2(200.0f, 200.0f);

        // the name of the GameObject in the scene to which to point the camera tracker
        public string targetObjectName;

        public List<DateTime.DateTimeSpan> acceptedIntervals;
        public List<DateTime.DateTimeSpan> excludedIntervals;

        public bool TargetDefined => targetObjectName.Length > 0;

        public bool LocationDefined => location != UndefinedVector3Value;

        private static Vector3 UndefinedVector3Value = new Vector3(-1000.0f, -1000.0f, -1000.0f);

        public bool DateTimeAccepted(System.DateTime dateTime)
        {
            // An empty accepted list lets every date-time pass this first test; otherwise at least
            // one span must contain it.
            bool inURange = acceptedIntervals.Count == 0;
            foreach (DateTime.DateTimeSpan span in this.acceptedIntervals)
            {
                if (span.DateTimeInSpan(dateTime))
                {
                    inURange = true;
                    break;
                }
            }

            bool inXRange = false;
            foreach (DateTime.DateTimeSpan span in this.excludedIntervals)
            {
                if (span.DateTimeInSpan(dateTime))
                {
                    inXRange = true;
                    break;
                }
            }

            // A time that falls inside both an accepted span and an excluded span is rejected.
            return inURange && !inXRange;
        }

        public System.DateTime GetStartDateTime()
        {
            return new System.DateTime();
        }
    }
}
