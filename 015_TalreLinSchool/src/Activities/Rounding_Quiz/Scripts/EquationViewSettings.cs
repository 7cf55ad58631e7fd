/*
 * An asset holding the prefabs an equation row is built from: one per sign, and one each for plain
 * and fillable numbers. The builder calls GetSignPrefab for every non-numeric token and reads the
 * two number prefabs through the properties. The fields are assigned in the inspector.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{
    [CreateAssetMenu(fileName = "EquationViewSettings", menuName = "Example Studio/EquationViewSettings", order = 1)]
    public class EquationViewSettings : ScriptableObject
    {
        [SerializeField]
        GameObject signPlusPrefab;
        [SerializeField]
        GameObject signMinusPrefab;
        [SerializeField]
        GameObject signMultiplicationPrefab;
        [SerializeField]
        GameObject signDivisionPrefab;
        [SerializeField]
        GameObject signEqualPrefab;

        [SerializeField]
        NumberView numberViewPrefab;
        [SerializeField]
        NumberViewFiller numberViewFillerPrefab;

        public NumberView NumberViewPrefab
        {
            get { return numberViewPrefab; }
        }

        public NumberViewFiller NumberViewFillerPrefab
        {
            get { return numberViewFillerPrefab; }
        }

        public GameObject SignPlusPrefab
        {
            get { return signPlusPrefab; }
        }

        public GameObject SignMinusPrefab
        {
            get { return signMinusPrefab; }
        }

        public GameObject SignMultiplicationPrefab
        {
            get { return signMultiplicationPrefab; }
        }

        public GameObject SignDivisionPrefab
        {
            get { return signDivisionPrefab; }
        }

        /// <summary>
        /// The match is exact and case-sensitive. "x" and "*" both give the multiplication prefab,
        /// while "X" or any other text throws ArgumentException. So an equation may only use + - x
        /// * / and = as signs.
        /// </summary>
        public GameObject GetSignPrefab(string _sign)
        {
            GameObject signViewPrefab = null;

            switch (_sign)
            {
                case "+":
                    signViewPrefab = signPlusPrefab;
                    break;
                case "-":
                    signViewPrefab = signMinusPrefab;
                    break;
                case "x":
                case "*":
                    signViewPrefab = signMultiplicationPrefab;
                    break;
                case "/":
                    signViewPrefab = signDivisionPrefab;
                    break;
                // The equals prefab has no property of its own, so this branch is the only place
                // it is read.
                case "=":
                    signViewPrefab = signEqualPrefab;
                    break;
                default:
                    throw new ArgumentException("EquationViewSettings: Can't find a prefab for sign : " + _sign);
            }
            return signViewPrefab;
        }
    }
}
