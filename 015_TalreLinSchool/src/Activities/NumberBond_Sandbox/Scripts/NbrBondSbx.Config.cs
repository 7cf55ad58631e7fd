/*
 * Sandbox config that adds NbrTouch, which ComputeConfig passes to the keypad's range.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond_Sandbox.Scripts
{
    public class NumberBondSandboxConfig : ActivitySandboxConfig{

        public int NbrTouch{ get; set;}
    }
}
