/*
 * A settings menu whose one wired control is a timed reset-progression button. When that button's
 * timer ends, the injected reset command starts as a fire-and-forget UniTask. The menu does not
 * wait for the command or observe its result.
 */
using TalreLin.AccountServices.Commands;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Utilities;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class SettingMenuView : View, ISettingsMenuView
    {
        [Inject] private IResetProgressionCommand resetProgressionCommand;
        [UnityEngine.SerializeField] private TimedButton resetProgression;

        private new void Start()
        {
            base.Start();
            resetProgression.TimerEnd.AddListener(OnResetProgressionRequest);
        }
        
        private void OnDestroy()
        {
            resetProgression.TimerEnd.RemoveListener(OnResetProgressionRequest);
        }
        
        /// <summary>
        /// The button passed in is not used; every timer end triggers one reset.
        /// </summary>
        private void OnResetProgressionRequest(TimedButton b)
        {
            ResetProgression();
        }

        private void ResetProgression()
        {
            resetProgressionCommand.Execute().Forget();
        }
    }
}
