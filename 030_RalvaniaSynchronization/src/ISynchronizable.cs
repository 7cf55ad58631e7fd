/*
 * Contracts for an object the synchronizer keeps in step with the remote, and for a commit. A
 * commit is bytes plus metadata that can be compared and tested for equality.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;

namespace Ralvania.Synchronization
{
	public interface ISynchronizable
	{
		string RemoteResourcePath { get; }
		IEnumerable<ISynchronizationTrigger> Triggers { get; }
		UniTask SetLocal(ICommit commit, CancellationToken cancellationToken);
		ICommit GetLocal();
		bool LocalExists();
	}
    
    /// <summary>
    /// CompareTo's result drives the synchronizer: -1 push, 1 pull, 0 nothing, int.MaxValue client
    /// outdated.
    /// </summary>
    public interface ICommit : IMetadataHolder, System.IEquatable<ICommit>, System.IComparable<ICommit>
    {
	    byte[] Data { get; }
    }
    
    public interface ICommit<out T> : ICommit, IMetadataHolder, System.IEquatable<ICommit>, System.IComparable<ICommit>
    {
        T Entity { get; }
    }
}
