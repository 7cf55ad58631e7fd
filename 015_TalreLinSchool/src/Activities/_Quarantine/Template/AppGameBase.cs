/*
 * Sets the colour of the material that GetMat returns for the m_Fond Renderer to m_Col during
 * Awake; m_Fond must be assigned.
 */
using UnityEngine;
using TalreLin.School.Core.Activities.Quiz.Views;

namespace TalreLin.School.Activities._Quarantine.Template
{
    public class AppGameBase : MonoBehaviour
    {
        [SerializeField] Color m_Col = Color.white;
        [SerializeField] Renderer m_Fond;


        public ActivityQuizConfigNavigationView m_ConfNav;


        void Awake()
        {
            m_Fond.GetMat().color = m_Col;
        }
    }
}
