/*
 * An asset of three switches read by EquationViewBuilder. Two choose which side of '=' shows
 * blanks instead of numbers, and the third adds an extra row that repeats the left side with its
 * numbers visible.
 */
using UnityEngine;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{

    [CreateAssetMenu(fileName = "EquationViewTemplate", menuName = "Example Studio/EquationViewTemplate", order = 1)]
    public class EquationViewTemplate : ScriptableObject
    {
        [SerializeField]
        bool intermediateOperation;
        [SerializeField]
        bool fillerOnLeft;
        [SerializeField]
        bool fillerOnRight;

        public bool IntermediateOperation
        {
            get { return intermediateOperation; }
        }

        public bool FillerOnLeft
        {
            get { return fillerOnLeft; }
        }

        public bool FillerOnRight
        {
            get { return fillerOnRight; }
        }
    }
}
