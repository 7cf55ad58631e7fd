/*
 * Declares a serializable sandbox config type with no settings of its own, so it carries only what
 * ActivitySandboxConfig defines.
 */
using System;
using UnityEngine;

using TalreLin.School.Core.Activities;

using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;

using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Nums;
using TalreLin.School.Core.Tools.MoneyMachine;
namespace TalreLin.School.Activities.BigNoomsAndFlames_Sandbox
{
    [Serializable]
	public class ScBigNoomsAndFlameSandboxConfig : ActivitySandboxConfig
	{
	} 
}
