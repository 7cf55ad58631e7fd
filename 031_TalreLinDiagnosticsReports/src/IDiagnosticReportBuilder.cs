/*
 * Contract for producing a report: descriptive key/value metadata plus one named binary payload.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Diagnostics.Reports
{
    public interface IDiagnosticReportBuilder
    {
        IEnumerable<KeyValuePair<string, string>> GetMetadata();

        Tuple<byte[], string> GetData();
    }
}
