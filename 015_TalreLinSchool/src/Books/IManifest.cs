/*
 * Maps a string key to a string through a read-only indexer.
 */
namespace TalreLin.School.Books
{
    public interface IManifest
    {
        string this[string _key] { get; }
    }
}
