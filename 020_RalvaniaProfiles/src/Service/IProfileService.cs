/*
 * Asynchronous remote profile operations, each cancellable by token: create by nickname, delete,
 * update, fetch by id and fetch all. The single-profile calls resolve to the profile concerned.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Service
{
	public interface IProfileService
	{
		UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default);
		UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default);
		UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default);
		UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default);
		UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default);
	}
}
