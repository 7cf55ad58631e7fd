/*
 * Builds a batch of activity reports when a progression generation finishes and publishes them
 * through ActivityReportManager. The component subscribes to the ProgressionGenerator's
 * onGenerationEnd event in Start and unsubscribes in OnDestroy. At each generation end it checks a
 * dev-environment flag, the UI toggle and whether the profile is online. It then pairs each
 * progression state with the activity at the same index to fill one report, and attaches quiz
 * errors or sandbox achievements according to the state's type. The whole list goes to the manager
 * in a single Publish call.
 */
using System.Collections.Generic;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.Profiles;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression.Generator;
using TalreLin.School.Products;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;
using TalreLin.School.Core.Activities.Quiz;
using Ralvania.Profiles;

namespace TalreLin.School.Reports
{
    public class ActivityReportGenerator : MonoBehaviour
    {
        [Inject]
        AppVersionManager appVersionManager;
        
        [Inject]
        ProductEnvironmentSettings productEnvironmentSettings;
        
        [Inject]
        private IProfile profile;
        
        [Inject]
        private ActivityReportManager activityReportManager;

        [SerializeField]
        public ProgressionGenerator progressionGenerator;

        [SerializeField] 
        public Toggle toggle;
        
        void Start()
        {
            progressionGenerator.onGenerationEnd += GenerateReports;
        }

        void OnDestroy()
        {
            progressionGenerator.onGenerationEnd -= GenerateReports;
        }

        /// <summary>
        /// stateList and activityList must line up by index, and activityList must be at least as
        /// long as stateList, or the lookup at i throws.
        /// </summary>
        private void GenerateReports(ProgressionGenerator progressionGenerator, List<ActivityProgression> stateList, List<IActivityInfo> activityList)
        {
            if(!ShouldGenerateFakeReports)
            {
                return;
            }
            
            var profileId = profile.Id;
            var reports = new List<VALROVIA.Backend.UserBackend.ActivityReport>(stateList.Count);

            for (var i = 0; i < stateList.Count; i++)
            {
                var state = stateList[i];
                var activity = activityList[i];
                var session = activity.Session;

                // Time is rounded up to a whole number, so a state time of 12.2 gives 13. The
                // report date uses local time. errorsPerStep starts null and is filled below only
                // for quiz states.
                var report = new VALROVIA.Backend.UserBackend.ActivityReport(
                    profileId, 
                    activity.Name, 
                    activity.ConfigurationName, 
                    session.Name,
                    appVersionManager.CurrentVersion.Value.Major,
                    started: true,
                    timeSpent: Mathf.CeilToInt(state.time), 
                    reportedAt: System.DateTime.Now,
                    stars: state.stars,
                    version: BuildEnv.instance.GetBuildVersion(),
                    errorsPerStep: null) ;
                
                if(state is ActivityQuizProgression quiz)
                {
                    report.errorsPerStep = quiz.errors.ToArray();
                }
                
                if(state is ActivitySandboxProgression sandbox)
                {
                    report.achievements = sandbox.ToReducedMap();
                }
                
                reports.Add(report);
            }
            
            activityReportManager.Publish(reports);
        }

        /// <summary>
        /// All three conditions are read at the moment generation ends, so flipping the toggle
        /// between generations changes only the next batch.
        /// </summary>
        private bool ShouldGenerateFakeReports => 
            productEnvironmentSettings.isDev && toggle.isOn && profile.IsOnline();
    }
}
