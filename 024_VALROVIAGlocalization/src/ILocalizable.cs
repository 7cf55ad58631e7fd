/*
 * Exposes an object's localized fields as an enumerable sequence.
 */
using System.Collections.Generic;

namespace VALROVIA.Glocalization
{
    public interface ILocalizable
    {
        IEnumerable<LocalizedField> LocalizedFields { get; }
    }
}
