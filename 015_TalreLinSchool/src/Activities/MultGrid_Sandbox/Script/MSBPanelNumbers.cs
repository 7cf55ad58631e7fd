/*
 * Copies the panel's counts into text fields on every frame and lets buttons show or hide each
 * field.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core;
using TalreLin.School.Activities;
using TalreLin.Commands;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.MultGrid_Sandbox.Script
{
    public class MSBPanelNumbers : MonoBehaviour {
        [SerializeField]
        private MSBPanelItem m_PanelItem;
        [SerializeField]
        Text m_NbTotal;
        [SerializeField]
        Text m_NbInGroup;
        [SerializeField]
        Text m_NbBroken;
        [SerializeField]
        Text m_NbFull;


        void Start() {
        }
        void Update() {
            int NbTotal = m_PanelItem.CountTotal();
            int NbInGroup = m_PanelItem.CountInGroup();
            int NbBroken = m_PanelItem.CountBroken();

            m_NbTotal.text = NbTotal.ToString();
            m_NbInGroup.text = NbInGroup.ToString();
            m_NbBroken.text = NbBroken.ToString();
            // Shows visible minus broken, for example "12 - 3 = 9".
            m_NbFull.text = NbTotal.ToString() + " - " + NbBroken.ToString() + " = " + (NbTotal - NbBroken).ToString();

        }
        public void ToggleNbTotal(){
            ToggleTextField(m_NbTotal);
        }
        public void ToggleNbInGroup(){
            ToggleTextField(m_NbInGroup);
        }
        public void ToggleNbBroken() {
            ToggleTextField(m_NbBroken);
        }
        public void ToggleNbFull() {
            ToggleTextField(m_NbFull);
        }
        /// <summary>
        /// Flips the field's active state based on whether it is currently active in the hierarchy.
        /// </summary>
        public void ToggleTextField(Text _T){
            _T.gameObject.SetActive(! _T.gameObject.activeInHierarchy);
        }

    }
}
