/*
 * One keyed localization entry: its resource as object plus its runtime type.
 */
using System;

namespace VALROVIA.Glocalization
{
    public interface ILocalization
    {
        string Key { get; }
        object Resource { get; }
        Type Type { get; }
    }
}
