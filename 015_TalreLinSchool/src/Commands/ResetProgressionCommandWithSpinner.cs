/*
 * Shows a spinner while the reset command runs and hides it once the command finishes.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Views.Spinners;

namespace TalreLin.School.Commands
{
    public class ResetProgressionCommandWithSpinner
    {
        private readonly ResetProgressionCommand command;
        private readonly SpinnerView spinnerView;

        public ResetProgressionCommandWithSpinner(ResetProgressionCommand command, SpinnerView spinnerView)
        {
            this.command = command;
            this.spinnerView = spinnerView;
        }

        public async UniTask Execute(CancellationToken token = default)
        {
            spinnerView.SetVisible(true);
            // WhenAll waits for both the command and a one-millisecond delay, so the spinner stays
            // up at least that long even if the command returns at once.
            await UniTask.WhenAll(
                command.Execute(token),
                UniTask.Delay(1, false, cancellationToken: token)
            );
            spinnerView.SetVisible(false);
        }
    }
}
