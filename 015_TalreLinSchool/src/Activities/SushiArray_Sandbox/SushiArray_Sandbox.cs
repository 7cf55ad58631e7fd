/*
 * Sandbox controller that applies the config to the scene. Division mode is forced on only for
 * DIVISION, the mode switcher appears only for BOTH, and the expression board follows the
 * Expressions flag.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using VALROVIA.Achievements;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Activities.SushiArray_Sandbox.Achievements;

namespace TalreLin.School.Activities.SushiArray_Sandbox
{    
    public class SushiArray_Sandbox : ActivitySandboxController<SushiArraySandboxConfig>
    {
        public enum SushiCreationMode
        {
            BOTH,
            MULTIPLICATION,
            DIVISION
        }

        [SerializeField] private SushiDragCreatorDivisionSwitcher sushiDragCreatorDivisionSwitcher;
        [SerializeField] private GameObject divisionSwitcher;
        [SerializeField] private GameObject expressionBoardView;

        public override void ComputeConfig(SushiArraySandboxConfig config)
        {
            base.ComputeConfig(config);
            // MULTIPLICATION and BOTH both start with division off; BOTH then lets the visible
            // switcher change it.
            sushiDragCreatorDivisionSwitcher.SetDivisionMode(config.ToolOperation == SushiCreationMode.DIVISION);
            divisionSwitcher.gameObject.SetActive(config.ToolOperation == SushiCreationMode.BOTH);
            expressionBoardView.SetActive(config.Expressions);
        }
    }    
}
