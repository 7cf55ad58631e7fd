/*
 * Profile contracts: an id, an editable nickname and a mutable metadata list, plus an internal
 * hook that raises an update event.
 */
using UnityEngine;
using VALROVIA.Core;

namespace Ralvania.Profiles
{
	public interface IProfile : System.IEquatable<IProfile>, IInternalProfile
	{
		string
			Id { get; }

		string
			Nickname { get; set; }

		System.Collections.Generic.List<IProfileMetadata>
			Metadata { get; }
	}

	public interface IInternalProfile
	{
		event ProfileHandler
			onInternalUpdate;

		void
			InternalUpdate();
	}
}
