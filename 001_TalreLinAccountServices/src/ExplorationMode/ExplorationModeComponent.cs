/*
 * Mode component that is active unless exploration mode is on and its serialized option says to
 * disable it along with exploration mode.
 */
using Ralvania.Profiles.Session;
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.ExplorationMode
{
    using ModeComponents;

    public class ExplorationModeComponent : ModeComponent
    {
        [Inject] private ExplorationMode explorationMode;
        [SerializeField] private bool shouldDisableWithExplorationMode;

        protected override bool ShouldBeActive()
        {
            // Enabled true with the option true gives false; every other combination gives true.
            return !explorationMode.Enabled || !shouldDisableWithExplorationMode;
        }
    }
}
