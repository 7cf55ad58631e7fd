/*
 * A profile synchronizer that never contacts any backend: it is built with no triggers and with
 * debug output enabled in cyan, and every synchronization pass reports Synchronized at once.
 */
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Ralvania.Synchronization;
using UnityEngine;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileSynchronizerStub : SynchronizerBase<IProfile>
    {
        public ProfileSynchronizerStub([NotNull] IProfile entity) : base(entity, Enumerable.Empty<ISynchronizationTrigger<IProfile>>(),
                                                                         new DebugSettings {enabled = true, color = Color.cyan })
        {
        }

        public override string ToString()
        {
            return base.ToString() + "(" + Entity.Id + ")";
        }

        /// <summary>
        /// Ignores the incoming state, request id and token; the returned task is already complete.
        /// </summary>
        protected override UniTask<SynchronizationState> SynchronizeState(SynchronizationState state, int requestId, CancellationToken cancellationToken)
        {
            return UniTask.FromResult(SynchronizationState.Synchronized);
        }
    }
}
