/*
 * Fetches the user's claims from the claim service and sets the ExplorationMode flag on when a
 * claim name contains the configured text, or off when none does. Refresh returns whether the flag
 * changed, so callers can decide whether to reload. Cancellation, backend network errors and any
 * other exception are logged and return false, leaving the flag as it was.
 */
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationClaimController : IExplorationClaimController
    {
        private readonly IClaimService claimService;
        private readonly ExplorationMode explorationMode;
        private readonly Settings settings;

        public ExplorationClaimController(IClaimService claimService, ExplorationMode explorationMode,
            Settings settings)
        {
            this.claimService = claimService;
            this.explorationMode = explorationMode;
            this.settings = settings;
        }

        public async UniTask<bool> Refresh(CancellationToken cancellationToken = default)
        {
            try
            {
                // Matching is by substring, not equality: a configured value "explore" also
                // matches a claim named "explore_premium". The first match wins.
                var claim = (await claimService.GetClaimsInfo(cancellationToken)).FirstOrDefault(
                    c => c.Name.Contains(settings.claim));

                var hasClaim = claim != null;
                Debug.Log($"{GetType().Name} Refresh: Claim {claim != null},{claim?.Name},{claim?.Type}; HasClaim {hasClaim}");

                // The old value is read before the write so that the result reports only a
                // transition, e.g. false to true returns true and true to true returns false.
                var isEnabled = explorationMode.Enabled;
                explorationMode.Enabled = hasClaim;
                return isEnabled != explorationMode.Enabled;
            }
            catch (OperationCanceledException e)
            {
                Debug.Log(GetType().Name + " Refresh: offline: " + e.Message);
            }
            catch (BackendNetworkException e)
            {
                Debug.Log(GetType().Name + " Refresh: offline: " + e.Message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // Reached only after a caught exception, so a failed refresh never counts as a change.
            return false;
        }

        /// <summary>
        /// Serializable so the claim text can be set in serialized installer data.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public string claim;
        }
    }
}
