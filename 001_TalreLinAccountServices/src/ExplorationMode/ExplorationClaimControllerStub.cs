/*
 * Implements the claim controller without any backend call: Refresh copies the enabled value from
 * the installer settings into ExplorationMode and returns an already completed result saying
 * whether the flag changed.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationClaimControllerStub : IExplorationClaimController
    {
        private readonly ExplorationMode explorationMode;
        private readonly ExplorationModeScriptableInstaller.Settings settings;

        public ExplorationClaimControllerStub(ExplorationMode explorationMode, ExplorationModeScriptableInstaller.Settings settings)
        {
            this.explorationMode = explorationMode;
            this.settings = settings;
        }

        public UniTask<bool> Refresh(CancellationToken cancellationToken = new CancellationToken())
        {
            var isEnabled = explorationMode.Enabled;
            explorationMode.Enabled = settings.enabled;
            // With settings.enabled true and the flag false, the first call returns true; later
            // calls return false because the value no longer changes.
            return UniTask.FromResult(isEnabled != explorationMode.Enabled);
        }
    }
}
