/*
 * Holds serializable settings for a timed quiz built on two values and a sign. It covers a value
 * range, two value texts, a display time, flags for showing the left part, right part and
 * equation, the sign text and a representation name.
 */
using System;
using UnityEngine;

using TalreLin.School.Core.Activities;

using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;

using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Nums;
using TalreLin.School.Core.Tools.MoneyMachine;
namespace TalreLin.School.Activities.BigNoomsBlitz_Quiz
{
    [Serializable]
	public class BigNoomsBlitzQuizConfig : ActivityQuizConfig
	{
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        
        public float TimeDsp { get; set; }
        public bool DspLeft { get; set; }
        public bool DspRight { get; set; }
        public bool DspEqt { get; set; }
        public string Sign { get; set; }
        public string Rep { get; set; }
        public BigNoomsBlitzQuizConfig()
        {
            // Defaults describe 6 + 9 with a range of 6 to 10, all three parts shown, one second
            // of display time and the Nums representation; the two values are strings, unlike the
            // integer range.
            DspLeft = true;
            DspRight = true;
            DspEqt = true;
            Value1 = "6";
            Value2 = "9";

            ValueMin = 6;
            ValueMax = 10;
            TimeDsp = 1.0f;
            Sign = "+";
            Rep = "Nums";
        }
	}
}
