/*
 * Wraps a System.Uri exposed through a read-only Value property.
 */
using System;

namespace TalreLin.Net
{
    public interface IUri
    {
        Uri Value { get; }
    }
}
