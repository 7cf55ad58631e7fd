/*
 * Copies a holder's md5hash metadata value into its identifier entry, changing that holder and
 * returning it for chaining.
 */
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.FrontEndProxy
{
	public static class MetadataHolderExtensions
	{
		public static T PatchMD5HashIdentifier<T>(this T metadataHolder) where T : IMetadataHolder
		{
			metadataHolder.Metadata["identifier"] = metadataHolder.Metadata["md5hash"];
			return metadataHolder;
		}
	}
}
