// Stand-in for the diagnostics report server, written for this project from its caller (031 DiagnosticsReporter):
// takes a multipart/form-data POST under /diagnostics (the zipped report as a file part, the message and the metadata
// as fields) and keeps it in memory.
using System;
using System.Collections.Generic;
using System.Text;

namespace LocalServer
{
    public sealed class Report
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public string FileField;
        public string FileName;
        public byte[] File;
    }

    public sealed partial class Server
    {
        /// <summary>Every report received, oldest first.</summary>
        public List<Report> Reports { get; } = new List<Report>();

        partial void AddReportRoutes()
        {
            Map("POST", "/diagnostics(/.*)?", request =>
            {
                var contentType = request.Header("Content-Type") ?? "";
                var at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || at < 0)
                    return Response.Text("{\"error\":\"multipart/form-data expected\"}", 415);
                var report = ParseMultipart(request.Body, contentType.Substring(at + 9).Trim('"'));
                if (report.File == null) return Response.Text("{\"error\":\"no report file\"}", 400);
                lock (Reports) Reports.Add(report);
                return Response.Json(new { received = report.FileName });
            });
        }

        static Report ParseMultipart(byte[] body, string boundary)
        {
            var report = new Report();
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                var partStart = start + delimiter.Length;
                // "--" after the delimiter closes the body.
                if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-') break;
                // Exactly two bytes (the CRLF) are skipped after each delimiter; RFC 2046 also
                // allows whitespace padding there, which this parser does not skip.
                partStart += 2; // CRLF
                var next = IndexOf(body, delimiter, partStart);
                if (next < 0) break;
                var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
                var headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
                var contentStart = headersEnd + 4;
                var content = new byte[next - 2 - contentStart]; // drops the CRLF before the delimiter
                Array.Copy(body, contentStart, content, 0, content.Length);
                var name = HeaderParameter(headers, "name");
                var fileName = HeaderParameter(headers, "filename");
                if (fileName != null)
                {
                    report.FileField = name;
                    report.FileName = fileName;
                    report.File = content;
                }
                else if (name != null)
                {
                    report.Fields[name] = Encoding.UTF8.GetString(content);
                }
                start = next;
            }
            return report;
        }

        static string HeaderParameter(string headers, string parameter)
        {
            // Only quoted values are found; an unquoted name=value, which multipart/form-data
            // permits, gives null here.
            var key = " " + parameter + "=\"";
            var at = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (at < 0) key = ";" + parameter + "=\"";
            at = at < 0 ? headers.IndexOf(key, StringComparison.OrdinalIgnoreCase) : at;
            if (at < 0) return null;
            var from = at + key.Length;
            return headers.Substring(from, headers.IndexOf('"', from) - from);
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
