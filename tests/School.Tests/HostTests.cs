using System.Collections.Generic;
using School.Host;
using TalreLin.School.Core;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Demo;
using TalreLin.School.Localization.Bridge;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class HostTests : EngineTest
    {
        [Fact]
        public void HostBootsTheProjectContextAndTheFirstScene()
        {
            var logs = new List<string>();
            var errors = new List<string>();
            Application.LogCallback onLog = (message, _, type) => (type == LogType.Error || type == LogType.Exception ? errors : logs).Add(message);
            Application.logMessageReceived += onLog;
            var app = App.Start(DataPath);
            Assert.Equal(5, Player.RunFrames(5));
            Application.logMessageReceived -= onLog;

            Assert.Empty(errors);
            Assert.Contains(logs, line => line.StartsWith("Host: project context ready"));
            Assert.Contains("===> Start Application", logs);
            Assert.Same(app.Context.Container, ProjectContext.Instance.Container);
            Assert.Equal("en-US", app.Context.Container.Resolve<VALROVIA.Glocalization.LocaleManager>().CurrentLocaleUI.CultureName);
            Assert.NotNull(app.Context.Container.Resolve<TalreLin.AccountServices.Login.LoginAccessControllerMultiplexer>());
            Assert.Equal(App.FirstScene, SceneManager.GetActiveScene().name);
            // AppInstaller's services, and the pedagogy settings that every activity injects.
            foreach (var type in new[] { typeof(ConfigManager), typeof(ConfigBypasser), typeof(SessionCodeManager), typeof(PedagogyManager), typeof(DemoManager), typeof(ProductLocalizationLoader), typeof(TalreLin.School.Core.Valuables.Scripts.ValueableBk), typeof(TalreLin.School.Core.Tools.Pipes.PipeVlbBk) })
                app.Context.Container.Resolve(type);
            Assert.True(app.Context.Container.Resolve<ConfigManager>().IsPresent("Customer_Quiz_1"));
            Assert.Equal(20, app.Context.Container.Resolve<PedagogyManager.Settings>().pipeStartInputToolThreshold);
        }
    }
}
