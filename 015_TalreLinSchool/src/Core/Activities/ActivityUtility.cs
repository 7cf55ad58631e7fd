/*
 * Maps an activity name to its config type and parses CSV text into configs of a type known only
 * at runtime. GetConfigType tests fixed name substrings in order, and the first match wins.
 * Otherwise it normalises the name and searches every ActivityConfig subclass found by reflection,
 * cached after the first use. CSVToConfig closes the private generic CSVToConfig<T> over the type
 * through reflection and yields each result as IConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalreLin.School.Activities.MultBox_Sandbox;
using TalreLin.School.Activities.MultGrid_Sandbox.Script;
using TalreLin.School.Activities.NoomH_Sandbox;
using TalreLin.School.Activities.Square100_Sandbox;
using TalreLin.School.Activities.Square100_2_Sandbox;
using TalreLin.School.Activities.VendingMoney_Sandbox;
using TalreLin.School.Core.Menus.ControlPanel.View;
using VALROVIA.Core;

namespace TalreLin.School.Core.Activities
{
    public static class ActivityUtility
    {
        private static Type[] gameConfigBaseTypes;

        /// <summary>
        /// The type scan runs once, on first use, and every later call reuses the cached array.
        /// </summary>
        private static Type[] GameConfigBaseTypes =>
            gameConfigBaseTypes ??  (gameConfigBaseTypes = ReflectionUtils.GetAllTypesExtending(AppDomain.CurrentDomain, typeof(ActivityConfig)));

        private static MethodInfo parseMethodInfo;

        private static MethodInfo ParseMethodInfo
        {
            get => parseMethodInfo ??
                   (parseMethodInfo = typeof(ActivityUtility).GetMethod("CSVToConfig", BindingFlags.Static | BindingFlags.NonPublic));
        }

        public static Type GetConfigType(string activityName)
        {
            // Order matters: "NoomH_MiniGame" hits this branch and gets ActivityQuizConfig before
            // the NoomH check is reached.
            if(activityName.Contains("_ExternGame") || activityName.Contains("_MiniGame")){
                return typeof(ActivityQuizConfig);
            }
            else if(activityName.Contains("Square100-2") || activityName.Contains("Square200")){
                return typeof(Square200SandboxConfig);
            }
            else if(activityName.Contains("NoomV") || activityName.Contains("NoomH"))
            {
                return typeof(NoomSandboxConfig);
            }
            else if(activityName.Contains("VendingMoney") && activityName.Contains("Sandbox"))
            {
                return typeof(VendingMoneySandboxConfig);
            }
            else if (activityName.Contains("MultBox"))
            {
                return typeof(MultboxSandboxConfig);
            }
            else if (activityName.Contains("NoomCarpet") && activityName.Contains("Sandbox"))
            {
                return typeof(ActivitySandboxConfig);
            }
            else if (activityName.Contains("MultGrid") && activityName.Contains("Sandbox"))
            {
                return typeof(MultGridNumberSandboxConfig);
            }

            // "Gym_Foo_Sandbox" becomes "foosandbox". It matches a type such as FooSandboxConfig,
            // whose lowercased name without underscores contains it. The first matching type in
            // scan order wins, and the result is null when none matches.
            var cleanActivityName = activityName.Replace("Gym_", "").Replace("_Sandbox", "Sandbox").Replace("_Quiz", "Quiz").ToLower();

            return GameConfigBaseTypes.FirstOrDefault(t => t.Name.Replace("_", "").ToLower().Contains(cleanActivityName));
        }

        public static IEnumerable<IConfig> CSVToConfig(Type configType, string rawConfig)
        {
            // MakeGenericMethod throws if configType breaks the IConfig and new() constraints.
            // Since this is an iterator, the reflection call only runs on first enumeration.
            var results = ParseMethodInfo.MakeGenericMethod(configType).Invoke(null, new object[] {rawConfig});
            // A result that cannot be viewed as IEnumerable<object> yields nothing instead of
            // throwing.
            foreach (var config in results as IEnumerable<object> ?? new object[]{} )
            {
                yield return config as IConfig;
            }
            yield break;
        }
        
        private static IEnumerable<T> CSVToConfig<T>(string rawConfig) where T : IConfig, new()
        {
            return AppUtils.CSVToConfig<T>(rawConfig);
        }
    }
}
