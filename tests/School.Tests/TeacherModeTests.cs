// Teacher mode from the host's project context: the toggle of a scene loaded after it, and the code pad that 001's
// TeacherAccessScriptableInstaller binds.
using System.Linq;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.TeacherAccess.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace School.Tests
{
    public class TeacherModeTests : HostTest
    {
        /// <summary>
        /// Steps Player.Frame three times; the test calls this after the scene load, the toggle
        /// click and each typed code, before checking state.
        /// </summary>
        static void Frames() { for (var i = 0; i < 3; i++) Player.Frame(); }

        [Fact]
        public void TheToggleOpensTheBoundPadWhichRefusesAWrongCodeAndTurnsTeacherModeOnWithTheAskedOne()
        {
            Button toggle = null;
            // Captures the toggle's Button from the registration callback, so toggle stays null
            // until LoadScene below loads this scene.
            Zenject.SceneContext.RegisterScene("ScHubProgression", context =>
            {
                var go = new GameObject("TeacherModeToggle", typeof(Button), typeof(Image));
                go.transform.SetParent(context.transform);
                Serialized(Serialized(go.AddComponent<TeacherModeToggle>(), "toggle", toggle = go.GetComponent<Button>()), "image", go.GetComponent<Image>());
            });
            SceneManager.LoadScene("ScHubProgression");
            Frames();
            toggle.onClick.Invoke();
            Frames();

            var pad = app.Resolve<TeacherCodeView>();
            var mode = app.Resolve<TeacherMode>();
            var keys = pad.GetComponentsInChildren<CodeInputKeyView>();
            // Turns each character into a digit by subtracting '0' (for example '5' becomes 5) and
            // clicks the one key with that Value; Single throws if none or several match.
            void Type(string code) { foreach (var digit in code) keys.Single(k => k.Value == digit - '0').GetComponent<Button>().onClick.Invoke(); Frames(); }
            // Finds which of the two codes CheckCode accepts, and the other one is then typed as
            // the wrong code.
            var asked = mode.CheckCode(1234) ? "1234" : "5678";
            Assert.True(pad.Visible);
            Type(asked == "1234" ? "5678" : "1234");
            Assert.False(mode.Active);
            Assert.True(pad.Visible);

            // Delete is pressed once between the wrong code and the asked one.
            pad.transform.Find("Panel/CodeInput/Delete").GetComponent<Button>().onClick.Invoke();
            Type(asked);
            Assert.True(mode.Active);
            Assert.False(pad.Visible);
        }
    }
}
