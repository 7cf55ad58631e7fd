/*
 * Profile manager that also reconciles with the remote side asynchronously. It can synchronize all
 * profiles or one, and create, delete and fetch with synchronization.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Synchronization
{
	public interface ISyncProfileManager : IProfileManager
	{
		/// <summary>
		/// The optional delegate receives a profile and the exception raised for it, and returns a
		/// flag.
		/// </summary>
		UniTask<IEnumerable<IProfile>> Synchronize(
			System.Threading.CancellationToken cancellationToken = default,
			Func<IProfile, Exception, bool> catchException = default);

		UniTask<IProfile> Synchronize(
			IProfile profile,
			System.Threading.CancellationToken cancellationToken = default);

		UniTask<IProfile> SynchronizedCreate(string
															   nickname,
												  System.Threading.CancellationToken cancellationToken = default);

		UniTask<IProfile> SynchronizedDelete(
			IProfile profile,
			System.Threading.CancellationToken cancellationToken = default);

		UniTask<IProfile> SynchronizedGet(
			string id,
			System.Threading.CancellationToken cancellationToken = default);
	}
}
