/*
 * Holds one round's settings, which NbrBondQuiz.ComputeConfig reads: the number prefab choice,
 * whether equations show, the ranges for the whole and its split, and flags for which slots start
 * blank.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond_Quiz.Scripts
{
    public class NumberBondQuizConfig : ActivityQuizConfig
    {

        public string NumsPrefab            { get; set; }
        public bool DspEqts                 { get; set; }
        /// <summary>
        /// Both ends are inclusive: the whole is drawn from RangeMin to RangeMax.
        /// </summary>
        public int RangeMin 				{ get; set; }
        public int RangeMax 				{ get; set; }
        /// <summary>
        /// Fraction range for one part; the result is rounded and clamped between 1 and the whole
        /// minus 1.
        /// </summary>
        public float CutMin 				{ get; set; }
        public float CutMax 				{ get; set; }
        
       public bool QUp 				        { get; set; }
       public bool QLeft                      { get; set; }
       public bool QRight                     { get; set; }
       public bool Q1V1                       { get; set; }
       public bool Q1V2                       { get; set; }
       public bool Q1V3                       { get; set; }
       public bool Q2V1                       { get; set; }
       public bool Q2V2                       { get; set; }
       public bool Q2V3                       { get; set; }
       public bool Q3V1                       { get; set; }
       public bool Q3V2                       { get; set; }
       public bool Q3V3                       { get; set; }

    }
}
