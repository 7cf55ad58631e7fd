/*
 * Binds the grouper state controller to its toggle widget. On Start it shows the current state,
 * and each click advances the controller and shows the state that NextState returns.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueGrouperStateViewController : MonoBehaviour
    {
        [SerializeField] private PlaceValueGrouperStateController controller;
        [SerializeField] private PlaceValueGrouperStateToggler toggle;

        private void Start()
        {
            toggle.OnClick += OnClick;
            Refresh(controller.GetState().name);
        }

        private void OnDestroy()
        {
            toggle.OnClick -= OnClick;
        }

        private void OnClick()
        {
            Refresh(controller.NextState().name);
        }

        /// <summary>
        /// The state's name is passed on as the toggle's Animator trigger name.
        /// </summary>
        private void Refresh(string state)
        {
            toggle.SetState(state);
        }
    }
}
