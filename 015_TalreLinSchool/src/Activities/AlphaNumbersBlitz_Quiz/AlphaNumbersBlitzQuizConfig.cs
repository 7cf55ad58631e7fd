/*
 * Holds serializable settings for a timed number-reading quiz: the random value range, an optional
 * list of forced values, a display time, and whether the model and answer displays open. Defaults
 * are range 0 to 100, one second, both open and no forced values.
 */
using System;
using UnityEngine;

using TalreLin.School.Core.Activities;

using TalreLin.School.Core.Activities.Quiz;


namespace TalreLin.School.Activities.AlphaNumbersBlitz_Quiz
{
    [Serializable]
    public class AlphaNumbersBlitzQuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public string LForceValue { get; set;}

        public float TimeDisplay { get; set; }
        public bool OpenModel { get; set; }
        public bool OpenAnswer { get; set; }




        public AlphaNumbersBlitzQuizConfig()
        {
            LForceValue = "";
            ValueMin=0;
            ValueMax=100;
            TimeDisplay=1.0f;
            OpenAnswer = true;
            OpenModel = true;
        }
    }
}
