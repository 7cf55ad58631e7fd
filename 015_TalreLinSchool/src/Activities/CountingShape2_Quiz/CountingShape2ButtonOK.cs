/*
 * A touchable OK button for the counting quiz. A touch while it is shown submits the answer
 * through CountingShape2Game.TestAnswer and hides the button, and Update shows it again once the
 * game reports it is showing a question. m_ButtonIsVisible stops a second touch from submitting
 * twice.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape2_Quiz
{
    public class CountingShape2ButtonOK : MonoBehaviour
    {
        [SerializeField]
        private CountingShape2Game m_CountingShape2Game;

        private bool m_ButtonIsVisible = true;
        private Touchable m_Touchable;

        private void Start()
        {
            m_Touchable = gameObject.GetComponent<Touchable>();
            m_Touchable.m_TouchUpTch += TouchObject;
            m_ButtonIsVisible = true;
        }

        private void Update()
        {
            if (!m_ButtonIsVisible && m_CountingShape2Game.IsShowingQuestion())
            {
                ShowButton(true);
            }
        }

        private void TouchObject(Touchable touch)
        {
            if (m_ButtonIsVisible)
            {
                m_CountingShape2Game.TestAnswer();
                ShowButton(false);
            }
        }

        private void ShowButton(bool _b)
        {
            m_ButtonIsVisible = _b;
            // Only the children are deactivated, so this object keeps its Touchable and its Update
            // running while the button looks hidden.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(_b);
            }
        }
    }
}
