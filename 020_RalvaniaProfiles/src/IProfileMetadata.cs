namespace Ralvania.Profiles
{
    /// <summary>
    /// An entry of IProfile.Metadata, kept with [SerializeReference] so each entry keeps its own type.
    /// </summary>
    public interface IProfileMetadata : System.IEquatable<IProfileMetadata>
    {
    }
}

namespace Ralvania.Profiles.Synchronization.Metadata
{
    /// <summary>
    /// Marks the metadata entries that ProfileMetadataCloudSynchronizer uploads to the profile's "metadata" resource.
    /// </summary>
    public interface IProfileCloudMetadata : IProfileMetadata
    {
    }
}
