using System.Collections.Generic;
using School.Host;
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
            Application.LogCallback onLog = (message, _, _) => logs.Add(message);
            Application.logMessageReceived += onLog;
            var app = App.Start(DataPath);
            Assert.Equal(5, Player.RunFrames(5));
            Application.logMessageReceived -= onLog;

            Assert.Contains(logs, line => line.StartsWith("Host: project context ready"));
            Assert.Same(app.Context.Container, ProjectContext.Instance.Container);
            Assert.Equal("en", app.Context.Container.Resolve<VALROVIA.Glocalization.LocaleManager>().CurrentLocaleUI.CultureName);
            Assert.Equal(App.FirstScene, SceneManager.GetActiveScene().name);
        }
    }
}
