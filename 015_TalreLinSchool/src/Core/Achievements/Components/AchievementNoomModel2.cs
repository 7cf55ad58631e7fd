/*
 * Passes when any model in the scene that has a parent renders as the configured equation, after
 * both strings are normalised by PrepareEqt.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Nums.NoomFence.Scripts;
using UnityEngine;
using VALROVIA.Achievements;
using Object = UnityEngine.Object;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNoomModel2 : AchievementComponent, IAchievementEvaluator
    {
        [Tooltip("Equation to create"), SerializeField]
        private string m_TextEquation;

        public bool Evaluate()
        {
            List<ModelBase> LMBs = FindObjectsOfType<ModelBase>().ToList();
            // Models without a parent are dropped; only parented models are compared.
            LMBs.RemoveAll(m => m.transform.parent == null);

            string equation = PrepareEqt(m_TextEquation);

            for (int i = 0; i < LMBs.Count; i++)
            {
                string eqt = LMBs[i].ToString();
                // The first match ends the search. A model that returns a null string is skipped.
                if (eqt != null && PrepareEqt(eqt) == equation)
                {
                    return true;
                }
            }

            return false;
        }

        private string PrepareEqt(string equation)
        {
            // Turns "..." into "?" and removes spaces, e.g. "3 + ... = 5" becomes "3+?=5".
            return equation.Replace("...", "?").Replace(" ", "");
        }
    }
}
