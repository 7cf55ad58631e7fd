/*
 * Lets extension helpers read and write a result's string metadata.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage
{
	public interface IMetadataHolder
	{
		IDictionary<string, string> Metadata { get; }
	}
}
