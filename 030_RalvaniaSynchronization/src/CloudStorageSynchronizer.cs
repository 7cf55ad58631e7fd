/*
 * Keeps one local resource and one remote cloud storage resource in agreement. Synchronize is the
 * entry point. While a pause timestamp lies in the future it returns the incoming state unchanged;
 * otherwise it defers to the base class. SynchronizeState sends Recover to RecoverState and every
 * other state to ResolveState. ResolveState reads the remote metadata, then creates, pulls or
 * pushes depending on existence and commit order. Backend failures either set a pause through
 * Pause, which always throws, or get one hot retry through the Recover state. Peek, Create, Pull
 * and Push share the cached resource identifier, and Push needs it to be set. The utility class
 * decides which faults a retry trigger should retry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Models;
using UnityEngine;

namespace Ralvania.Synchronization
{
	public abstract class CloudStorageSynchronizer : SynchronizerBase, ISynchronizable, IPausableSynchronizer
	{
	    [Serializable]
	    public class Settings
	    {
	        public bool debug;
            /// <summary>
            /// Pause durations are in milliseconds.
            /// </summary>
            public int tooManyRequestsPauseDuration = 5000;
	        public int backendIssuePauseDuration = 15000;
            /// <summary>
            /// Evaluated per Settings instance: a random hue at saturation 0.7 and full value.
            /// </summary>
            public Color debugColor = UnityEngine.Random.ColorHSV(0f, 1f, .7f, .7f, 1f, 1f);
	    }
	    private readonly Settings settings;
		protected ICloudStorageServiceWithRefreshableToken CloudStorageService { get; }
		
		/// <summary>
		/// Set by the latest successful Peek, Create, Pull or Push; Push sends it and refuses to
		/// run while it is empty.
		/// </summary>
		private string cachedResourceIdentifier;
		/// <summary>
		/// Defaults to DateTime.MinValue, so a new synchronizer is not paused; compared against
		/// local time.
		/// </summary>
		private DateTime pausedUntilTimestamp;
		public bool IsPaused => DateTime.Now < pausedUntilTimestamp;
		public DateTime PauseExpirationDate => pausedUntilTimestamp;
		IEnumerable<ISynchronizationTrigger> ISynchronizable.Triggers => Triggers;

		public abstract string RemoteResourcePath { get; }
		public abstract UniTask SetLocal(ICommit commit, CancellationToken cancellationToken);
		public abstract ICommit GetLocal();
		public abstract bool LocalExists();

		/// <summary>
		/// Always throws, so callers never continue past it and the `break` after each call is
		/// unreachable. TimeSpan.MaxValue maps straight to DateTime.MaxValue because DateTime.Now
		/// plus TimeSpan.MaxValue would overflow and throw.
		/// </summary>
		public void Pause(TimeSpan timeSpan, SynchronizationState state, Exception exception)
		{
			pausedUntilTimestamp = timeSpan == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.Now + timeSpan;
			throw new SynchronizationException(state, exception);
		}
		
		public void Resume()
		{
			pausedUntilTimestamp = DateTime.MinValue;
		}

		protected CloudStorageSynchronizer(ICloudStorageServiceWithRefreshableToken cloudStorageService, IEnumerable<ISynchronizationTrigger> triggers, Settings settings) : base(triggers, new DebugSettings { enabled = settings.debug, color = settings.debugColor })
		{
		    this.settings = settings;
			CloudStorageService = cloudStorageService;
		}


		public override async UniTask<SynchronizationState> Synchronize(SynchronizationState fromState, CancellationToken cancellationToken = default)
		{
			try
			{
				// A paused synchronizer does no remote work and still gets a fresh request id for
				// its log line.
				if (IsPaused)
				{
					requestTokenCounter++;
					DebugMessage(nameof(Synchronize), $" is paused until: {pausedUntilTimestamp}", requestTokenCounter);
					return fromState;
				}
				return await base.Synchronize(fromState, cancellationToken);
			}
			catch (Exception exception) when (exception is not OperationCanceledException)
			{
				Debug.LogException(exception);
				return fromState;
			}
		}

		protected override async UniTask<SynchronizationState> SynchronizeState(SynchronizationState state, int requestId, CancellationToken cancellationToken)
		{
			try
			{
				switch (state)
				{
					case SynchronizationState.Recover:
						return await RecoverState(state, requestId, cancellationToken);
					// The states SynchronizerBase leaves a synchronizer in resolve against the remote again.
					case SynchronizationState.None:
					case SynchronizationState.Done:
					case SynchronizationState.Faulted:
					case SynchronizationState.ResolveOnline:
					case SynchronizationState.ResolveLocal:
					case SynchronizationState.ResolveRemote:
						return await ResolveState(state, requestId, cancellationToken);
				}
				// Reached only for enum values not listed above.
				throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
			catch (CloudStorageBackendException exception)
			{
			    // The paused codes and NotFound leave through a throw. Every other status, such as
			    // 401 or a failed Push precondition, falls through to the hot-retry logic below.
			    switch (exception.StatusCode)
			    {
			        case HttpStatusCode.TooManyRequests:
			            Pause(TimeSpan.FromMilliseconds(settings.tooManyRequestsPauseDuration), state, exception);
			            break;
			        case HttpStatusCode.NotFound:
			            throw new SynchronizationException(state, exception);
			        case HttpStatusCode.RequestEntityTooLarge	:
			        case HttpStatusCode.URITooLong:
			            Pause(TimeSpan.MaxValue, state, exception);
			            break;
                    case HttpStatusCode.InternalServerError:
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
                    case HttpStatusCode.GatewayTimeout:
                    case HttpStatusCode.InsufficientStorage:
                        Pause(TimeSpan.FromMilliseconds(settings.backendIssuePauseDuration), state, exception);
                        break;
			    }

				// Bounds the hot retry. Once a recorded fault already has recover attempts, the
				// error is thrown instead of retried. This includes a failure inside RecoverState,
				// which arrives here with state Recover.
				if (Fault != null && Fault.RecoverAttempts != 0)
					throw ParseCloudStorageException(state, exception, requestId);

				DebugMessage(nameof(SynchronizationState), "Hot retry before fault", requestId);
				// Fault must be set before the recursive call because RecoverState reads it.
				// Example: a 401 in ResolveOnline records the fault with 1 attempt, switches to
				// Recover, refreshes the token and reruns; a second backend error then throws.
				Fault = ParseCloudStorageException(state, exception, requestId);
				Fault.RecoverAttempts++;
				State = SynchronizationState.Recover;
				return await SynchronizeState(SynchronizationState.Recover, requestId, cancellationToken);
			}
			catch (CloudStorageNetworkException exception)
			{
				// Network errors get no hot retry here; they are wrapped and thrown at once.
				throw ParseCloudStorageException(state, exception, requestId);
			}
			catch (OutdatedClientSynchronizationException e)
			{
				// Returned rather than thrown, so the caller sees Recover with the fault recorded.
				Fault = e;
				OnOutdatedClientSynchronizationException();
				return SynchronizationState.Recover;
			}
			catch (Exception e)
			{
				// Pause throws its own SynchronizationException, so `throw;` rethrows the original
				// only for other messages.
				if (e.Message == "Error 400 --> Invalid grant")
				{
					DebugMessage(nameof(SynchronizeState), $"Unrecoverable {e.Message} error. Pausing Synchronizer until game is restarted.", requestId);
					Pause(TimeSpan.MaxValue, state, e);
				}

				throw;
			}
		}

		public abstract void OnOutdatedClientSynchronizationException();

		/// <summary>
		/// The local commit is compared with a metadata-only Commit built from the remote. Example:
		/// if Commit.CompareTo sees local modified at 10:05 and remote at 10:00, it returns -1 and
		/// the method pushes. A result of 1 pulls, 0 does nothing, and int.MaxValue means the
		/// client is outdated.
		/// </summary>
		protected async UniTask<SynchronizationState> ResolveState(SynchronizationState state, int requestId, CancellationToken cancellationToken)
		{
			DebugMessage(nameof(ResolveState), "Comparing with remote...", requestId);

			MetadataResult metadata = null;

			try
			{
				// A NotFound here means the remote resource does not exist yet.
				metadata = await Peek(cancellationToken, requestId);

			}
			catch (CloudStorageBackendException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
			{
				// init remote
				if (LocalExists())
				{
					await Create(cancellationToken, requestId);
					return SynchronizationState.Done;
				}
				// Neither side has data, so there is nothing to synchronize.
				return SynchronizationState.Done;
			}

			// init local
			if (!LocalExists())
			{
				await Pull(state, cancellationToken, requestId);
				return SynchronizationState.Done;
			}

			switch (GetLocal().CompareTo(new Commit(metadata.Metadata)))
			{
				case 0:
					DebugMessage(nameof(ResolveState), "Already up to date.", requestId);
					break;
				case 1:
					await Pull(state, cancellationToken, requestId);
					break;
				case -1:
					await Push(cancellationToken, requestId);
					break;
				case int.MaxValue:
					DebugMessage(nameof(ResolveState), "Client is out of date with remote. App update required.", requestId);
					throw new OutdatedClientSynchronizationException(state);
				default:
					// Any other comparison result is treated as invalid.
					throw new ArgumentOutOfRangeException();
			}
			return SynchronizationState.Done;
		}

		/// <summary>
		/// Requires Fault to hold the failure that caused the switch to Recover.
		/// </summary>
		protected virtual async UniTask<SynchronizationState> RecoverState(SynchronizationState state, int requestId, CancellationToken cancellationToken)
		{
			if (state != SynchronizationState.Recover)
				throw new InvalidOperationException($"Recover only works for {SynchronizationState.Recover} state");

			switch (Fault.InnerException)
			{
				case CloudStorageBackendException backendException:
					// Recover based on status code
					if (backendException.StatusCode == HttpStatusCode.Unauthorized)
					{
						DebugMessage(nameof(SynchronizeState), $"Trying to resolve {HttpStatusCode.Unauthorized}", requestId);
						await CloudStorageService.RefreshToken(cancellationToken);
						// Reruns through SynchronizeState from the fault's state, so a further
						// backend error goes through the hot-retry check and is thrown.
						return await SynchronizeState(Fault.State, requestId, cancellationToken);
					}

					// For all other for now assume a retry will resolve our issue
					DebugMessage(nameof(SynchronizeState), $"Retrying to resolve {backendException.StatusCode}.", requestId);
					return await ResolveState(Fault.State, requestId, cancellationToken);

				case CloudStorageNetworkException networkException:
					// Recover based on Network exception
					// Assume network is back
					DebugMessage(nameof(SynchronizeState), $"Retrying to resolve {networkException}.", requestId);
					return await ResolveState(Fault.State, requestId, cancellationToken);

				default:
					// Faults of other kinds leave the state at Recover.
					return await UniTask.FromResult(state);
			}
		}

		private SynchronizationException ParseCloudStorageException(SynchronizationState fromState, Exception ex, int requestId)
		{
			DebugMessage(nameof(ParseCloudStorageException), $"Failed synchronization attempt with Exception: {ex?.Message}.", requestId);
			// In Recover the state recorded on the current fault is reported instead, falling back
			// to ResolveOnline when no fault exists.
			return fromState != SynchronizationState.Recover ? new SynchronizationException(fromState, ex) : new SynchronizationException(Fault?.State ?? SynchronizationState.ResolveOnline, ex);
		}

		private async UniTask<MetadataResult> Peek(CancellationToken cancellationToken, int requestId, IProgress<float> progress = default)
		{
			DebugMessage(nameof(Peek), "Peeking...", requestId);

			// Cleared first so a failed metadata read leaves no identifier from an earlier call.
			cachedResourceIdentifier = string.Empty;
			var metadata = await CloudStorageService.GetMetadata(RemoteResourcePath, progress, cancellationToken);
			cachedResourceIdentifier = metadata.GetIdentifier();

			return metadata;
		}

		private async UniTask Create(CancellationToken cancellationToken, int requestId, IProgress<float> progress = default)
		{
			DebugMessage(nameof(Create), "Creating...", requestId);

			var localCommit = GetLocal();
			var createRequest = new CreateRequest
			{
				File = localCommit.Data,
				Metadata = localCommit.GetUnmanagedMetadata()
			};
			// Only reached when the remote returned NotFound and local data exists.
			var updateResult = await CloudStorageService.Create(createRequest, RemoteResourcePath, progress, cancellationToken);
			DebugMessage(nameof(Create), $"Created resource {updateResult.PathToResource} last modified {updateResult.GetLastModifiedDateTime()}", requestId);
			cachedResourceIdentifier = updateResult.GetIdentifier();
		}

		private async UniTask Pull(SynchronizationState state, CancellationToken cancellationToken, int requestId)
		{
			DebugMessage(nameof(Pull), "Pulling...", requestId);

			var downloadResult = await CloudStorageService.Read(RemoteResourcePath, default, cancellationToken);
			var commit = new Commit(downloadResult.File, downloadResult.Metadata);
			// The identifier is cached only after the local write succeeds.
			await SetLocal(commit, cancellationToken);
			cachedResourceIdentifier = downloadResult.GetIdentifier();

		}

		private async UniTask Push(CancellationToken cancellationToken, int requestId, IProgress<float> progress = default)
		{
			DebugMessage(nameof(Push), "Pushing...", requestId);

			// This CloudStorageBackendException is caught by SynchronizeState like a server error;
			// its status is not in the pause list, so it gets the hot retry.
			if (string.IsNullOrWhiteSpace(cachedResourceIdentifier))
				throw new CloudStorageBackendException(HttpStatusCode.PreconditionFailed, $"resource identifier can't be null or empty");

			var localCommit = GetLocal();
			var updateRequest = new UpdateRequest
			{
				File = localCommit.Data,
				Metadata = localCommit.GetUnmanagedMetadata(),
				Identifier = cachedResourceIdentifier
			};

			var updateResult = await CloudStorageService.Update(updateRequest, RemoteResourcePath, progress, cancellationToken);
			cachedResourceIdentifier = updateResult.GetIdentifier();
		}
	}

    /// <summary>
    /// Adds a fixed entity to the synchronizer for callers that work through
    /// ISynchronizer&lt;T&gt;.
    /// </summary>
    public abstract class CloudStorageSynchronizer<T> : CloudStorageSynchronizer, ISynchronizer<T>
    {
        public T Entity { get; }

        protected CloudStorageSynchronizer(T entity, ICloudStorageServiceWithRefreshableToken cloudStorageService, IEnumerable<ISynchronizationTrigger> triggers, Settings settings) : base(cloudStorageService, triggers, settings)
        {
            this.Entity = entity;
        }
    }
    
    public static class CloudStorageSynchronizerUtility
    {
        /// <summary>
        /// Delays for the retry trigger, in whatever unit the trigger uses.
        /// </summary>
        public static readonly IEnumerable<int> RetryTriggerDelays = new List<int>{1,5,20};
        /// <summary>
        /// Returns false for outdated clients and for every status the synchronizer already pauses
        /// on, since a pause would swallow those retries. It returns true for everything else,
        /// including faults without a backend exception.
        /// </summary>
        public static bool RetryFilter(SynchronizationException ex)
        {
            if(ex is OutdatedClientSynchronizationException) 
                return false;
            
            if (ex.InnerException is CloudStorageBackendException backendException)
            {
                switch (backendException.StatusCode)
                {
                    case HttpStatusCode.TooManyRequests:
                    case HttpStatusCode.RequestEntityTooLarge:
                    case HttpStatusCode.URITooLong:
                    case HttpStatusCode.InternalServerError:
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
                    case HttpStatusCode.GatewayTimeout:
                    case HttpStatusCode.InsufficientStorage:
                        return false;
                }    
            }
            
            return true;
        }
    }
}
