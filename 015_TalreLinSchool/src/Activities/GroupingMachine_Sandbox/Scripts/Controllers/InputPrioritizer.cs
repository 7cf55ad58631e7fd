/*
 * Raises MultiTouchMgr.m_BlockInput when a place-value cube receives pointer down and lowers it on
 * pointer up.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    /// <summary>
    /// Monitors touch interaction with tools and disables touches while
    /// interacing with a tool
    /// </summary>
    public class InputPrioritizer : MonoBehaviour, PlaceValueEntityEventSystem.IPointerDownHandler, PlaceValueEntityEventSystem.IPointerUpHandler
    {
        [Inject]
        private MultiTouchMgr multiTouchManager;
        public void OnPointerDown(PlaceValueCube entity, PointerEventData eventData)
        {
            // The flag is a single bool, not a count: with two cubes pressed, releasing either one
            // clears it.
            multiTouchManager.m_BlockInput = true;
        }

        public void OnPointerUp(PlaceValueCube entity, PointerEventData eventData)
        {
            multiTouchManager.m_BlockInput = false;
        }
    }
}
