/*
 * Handles clicks on a replay button: any pointer click on this object calls RestartQuiz on the
 * assigned GreaterThanDemo.
 */
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class BT_ReplayQuiz : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private GreaterThanDemo m_Demo;
        
        public void OnPointerClick(PointerEventData pointerEventData)
        {
            m_Demo.RestartQuiz();
        }
    }
}
