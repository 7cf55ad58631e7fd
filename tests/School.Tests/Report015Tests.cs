// 015 Reports jobs: the developer tool publishing a generated progression as activity reports, and reports sent once each, in a profile
// context (as the profile scene holds it) under the project context as the host installs it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression.Generator;
using TalreLin.School.Products;
using TalreLin.School.Profiles;
using TalreLin.School.Reports;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.StandIn;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Testing;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Each test loads Ann's profile scene under the app's project context, reached through app,
    /// and resolves the report manager from that profile context.
    /// </summary>
    public class Report015Tests : HostTest
    {
        /// <summary>
        /// This is a temporary folder named with a new GUID so that runs don't share files; because
        /// it is static, every test of the class shares it.
        /// </summary>
        static readonly string Data = Path.Combine(Path.GetTempPath(), "school-tests", "report015-" + Guid.NewGuid().ToString("N"));

        public Report015Tests() : base(Configs()) { }

        /// <summary>A resource folder with a sandbox config that the shipped ones lack.</summary>
        static string Configs()
        {
            Directory.CreateDirectory(Path.Combine(Data, "GamesConfigs"));
            // A one-column CSV holding Version with the value 2, named after the activity and
            // configuration that the first test's sandbox activity refers to.
            File.WriteAllText(Path.Combine(Data, "GamesConfigs", "NoomCarpet_Sandbox_1.csv"), "Version\n2\n");
            return Data;
        }

        /// <summary>Ann's profile context, as the profile scene holds it with the installers the account services give it.</summary>
        DiContainer ProfileContext()
        {
            // Ann's id 1 becomes the profileId of every report these tests check.
            app.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));
            RegisterProfileScene(diskStorage: false);
            // SyncFrames.Run waits out the load; with no relationship, the profile context sits
            // directly under the project context.
            return SyncFrames.Run(app.Resolve<SceneContextLoader>().LoadSceneAsync("ProfileContext",
                UnityEngine.SceneManagement.LoadSceneMode.Single, LoadSceneRelationship.None)).Context.Container;
        }

        /// <summary>A progression generator whose reports the report generator publishes, its toggle on.</summary>
        static ProgressionGenerator ReportingGenerator(DiContainer profile)
        {
            var tool = new GameObject("Tool");
            var generator = tool.AddComponent<ProgressionGenerator>();
            var reporter = tool.AddComponent<ActivityReportGenerator>();
            (reporter.progressionGenerator, reporter.toggle) = (generator, tool.AddComponent<UnityEngine.UI.Toggle>());
            reporter.toggle.isOn = true;
            // Both components are injected from the profile context, which is the one whose report
            // manager the tests read.
            profile.InjectGameObject(tool);
            // One frame lets the components start before a generation is asked for.
            Player.Frame();
            return generator;
        }

        [Fact]
        public void GeneratedProgressionIsPublishedAsOneReportPerActivityInDevBuildsOnly()
        {
            var profile = ProfileContext();
            var generator = ReportingGenerator(profile);
            List<ActivityProgression> generated = null;
            // generated is set when generation ends, which tells a run that published nothing
            // apart from a run that never finished.
            generator.onGenerationEnd += (_, progressions, _) => generated = progressions;
            var counting = profile.Resolve<ICurriculum>().Chapters.First().Themes.First().Sessions.First();
            // A quiz from the curriculum, plus a sandbox activity built here in the same session,
            // whose configuration is the CSV written by Configs.
            var activities = new List<IActivityInfo> { counting.Activities[0],
                new ActivityInfo("NoomCarpet_Sandbox", "1", ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Enabled) { Session = counting } };
            var reports = profile.Resolve<ActivityReportManager>();

            // The product ships with isDev off: nothing is published.
            generator.GenerateAdditiveProgression(activities);
            Player.RunFrames(3);
            Assert.NotNull(generated);
            // isDev is off as shipped, so the run finishes with no report queued.
            Assert.Empty(reports.GetState().reportsToSend);

            // The flag is set on the app's settings object, so the second run in the same profile
            // context publishes.
            app.Resolve<ProductEnvironmentSettings>().isDev = true;
            generator.GenerateAdditiveProgression(activities);
            Player.RunFrames(3);
            var sent = reports.GetState().reportsToSend.ToList();
            // There is one report per activity, in input order, and each carries its session's
            // name.
            Assert.Equal(new[] { ("Customer_Quiz", "1", "Counting"), ("NoomCarpet_Sandbox", "1", "Counting") },
                sent.Select(r => (r.activity, r.activityConfigurationName, r.sessionName)));
            var quiz = Assert.IsType<ActivityQuizProgression>(generated[0]);
            // The quiz's time is rounded up, so 12.2 would give 13; its error list is copied step
            // by step, and the stars are 3.
            Assert.Equal(("1", 3, Mathf.CeilToInt(quiz.time), quiz.errors.ToArray()), (sent[0].profileId, sent[0].stars, sent[0].timeSpent, sent[0].errorsPerStep));
            // A sandbox report carries the progression's reduced map as its achievements.
            Assert.Equal(Assert.IsType<ActivitySandboxProgression>(generated[1]).ToReducedMap(), sent[1].achievements);
        }

        [Fact]
        public void AMiniGameAmongTheGeneratedActivitiesGetsNoProgressionAndTheQuizKeepsItsReport()
        {
            var profile = ProfileContext();
            var generator = ReportingGenerator(profile);
            app.Resolve<ProductEnvironmentSettings>().isDev = true;
            var counting = profile.Resolve<ICurriculum>().Chapters.First().Themes.First().Sessions.First();

            // Index 2 goes in first, but only the quiz at index 0 is expected among the reports:
            // the other entry yields none and does not stop the quiz's report.
            generator.GenerateAdditiveProgression(new List<IActivityInfo> { counting.Activities[2], counting.Activities[0] });
            Player.RunFrames(3);
            Assert.Equal(new[] { ("Customer_Quiz", "1") },
                profile.Resolve<ActivityReportManager>().GetState().reportsToSend.Select(r => (r.activity, r.activityConfigurationName)));
        }

        [Fact]
        public void TwoReportsPublishedBackToBackReachTheServerOnceEach()
        {
            var reports = ProfileContext().Resolve<ActivityReportManager>();
            using var server = LocalServer.Server.Start();
            // This points the connection checker at the local server; the using declaration above
            // stops the server when the test ends.
            app.Resolve<TalreLin.AccountServices.Backend.ConnectionChecker.Settings>().endpoint = server.BaseUri.ToString();
            app.Resolve<IUserTypeManager>().UserType = UserType.Student;
            // A logged-in student session is set up before anything is published.
            SyncFrames.Run(app.Resolve<LoginAccessControllerMultiplexer>().Login());
            // Each send takes a few frames, so the second report is published while the first is on its way.
            app.Resolve<NetworkStub>().Delay = 0.1f;

            // The same activity under two configuration names, so the server's list can show each
            // report by name.
            foreach (var name in new[] { "Addition_1", "Addition_2" })
                reports.Publish(new ActivityReport("1", "Addition", name, "Adding", 2, true, 30, DateTime.UtcNow, 3, "1.0"));
            Player.RunFrames(60);

            // Exactly the two reports arrive, in publish order: the overlap caused neither a
            // duplicate nor a loss.
            Assert.Equal(new[] { "Addition_1", "Addition_2" }, app.Resolve<BackendStub>().Reports.Select(r => r.activityConfigurationName));
            // Both reports left the queue once the server took them.
            Assert.Empty(reports.GetState().reportsToSend);
        }
    }
}
