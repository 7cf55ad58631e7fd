/*
 * Extends the key-lookup manifest with lists of page URIs and page keys for each BookName.
 */
using System.Collections.Generic;

namespace TalreLin.School.Books
{
    public interface IBookManifest : IManifest
    {
        List<string> GetBookPageUris(BookName type);
        List<string> GetBookPageKeys(BookName type);
    }
}
