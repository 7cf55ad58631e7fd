/*
 * Clicking this object switches the cubes of the rail's focused column to their next
 * representation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueRepresentationSwitcher : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private PlaceValueRail placeValueRail;

        public void OnPointerClick(PointerEventData eventData)
        {
            placeValueRail.Spawners[placeValueRail.CurrentIdx].NextRepresentation();
        }
    }
}
