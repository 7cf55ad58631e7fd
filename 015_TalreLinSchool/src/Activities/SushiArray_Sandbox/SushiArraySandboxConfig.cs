/*
 * Configuration for the sushi array sandbox: whether the expression board is shown and which sushi
 * creation mode the tool allows. The defaults turn on the eraser and expressions, and allow both
 * multiplication and division.
 */
using TalreLin.AccountServices;
using TalreLin.School.Activities;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using VALROVIA.Achievements;
using VALROVIA.Core;
using UnityEngine;
using TalreLin.School.Activities.SushiArray_Sandbox.Achievements;

namespace TalreLin.School.Activities.SushiArray_Sandbox
{
    public class SushiArraySandboxConfig : ActivitySandboxConfig
    {
        public bool Expressions { get; set; }
        public SushiArray_Sandbox.SushiCreationMode ToolOperation { get; set; }

        public SushiArraySandboxConfig() : base()
        {
            Eraser = true;
            ToolOperation = SushiArray_Sandbox.SushiCreationMode.BOTH;
            Expressions = true;
        }
        
    }
    
}
