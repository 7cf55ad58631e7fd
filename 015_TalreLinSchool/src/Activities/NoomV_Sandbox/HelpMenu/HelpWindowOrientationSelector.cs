/*
 * Picks the horizontal or vertical help windows on Start. The serialized vertical flag is forced
 * to false on any platform listed in forceHorizontalPlatforms. The chosen pair of windows is
 * activated and the other pair deactivated. The HelpDisplayer components of the chosen pair are
 * handed to the ControlPanelOptionController on the injected ControlPanelManager.
 */
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Helps;
using UnityEngine;
using System.Collections.Generic;
using Zenject;

namespace TalreLin.School.Activities.NoomV_Sandbox.HelpMenu
{
    public class HelpWindowOrientationSelector : MonoBehaviour
    {
        [SerializeField] private GameObject helpWindowHorizontal;
        [SerializeField] private GameObject helpWindowVertical;
        [SerializeField] private GameObject helpWindowToolHorizontal;
        [SerializeField] private GameObject helpWindowToolVertical;
        [SerializeField] private bool vertical;
        [SerializeField] private List<RuntimePlatform> forceHorizontalPlatforms;
        [Inject] private ControlPanelManager controlPanelManager;
        private void Start()
        {
            if (forceHorizontalPlatforms.Contains(Application.platform))
                vertical = false;
            // The ?. skips windows left unassigned, but the selected windows are read below
            // without that guard, so the chosen pair must be assigned.
            helpWindowHorizontal?.SetActive(!vertical);
            helpWindowVertical?.SetActive(vertical);
            helpWindowToolHorizontal?.SetActive(!vertical);
            helpWindowToolVertical?.SetActive(vertical);

            // The option controller is fetched with GetComponent from the manager's own
            // GameObject.
            var optionController = controlPanelManager.GetComponent<ControlPanelOptionController>();
            optionController.HelpDisplayer = (vertical ? helpWindowVertical : helpWindowHorizontal).GetComponent<HelpDisplayer>();
            optionController.HelpToolsDisplayer = (vertical ? helpWindowToolVertical : helpWindowToolHorizontal).GetComponent<HelpDisplayer>();
        }
    }
}
