// Stand-in for the cloud storage servers that part 037's HTTP clients call, written for this project from those
// clients (CloudStorageFrontEndProxyServiceBase, SasProviderService, BlobStorageService): the storage front-end
// proxy (v1, JSON), the SAS provider (v2, hands out access links) and the blob store those links point at.
// Blobs are kept in memory, one store per bearer token (per profile for the profile tokens of the backend).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace LocalServer
{
    public sealed partial class Server
    {
        sealed class Blob
        {
            public byte[] File;
            public Dictionary<string, string> Metadata;
            public string Md5;
            public DateTime CreatedOn, LastModified;
        }

        static readonly string[] managedMetadata =
            { "identifier", "md5hash", "etag", "createdon", "last-modified", "content-length", "content-md5", "filename", "content-type" };

        /// <summary>Blobs by owner token and path ("token|path").</summary>
        readonly Dictionary<string, Blob> blobs = new Dictionary<string, Blob>();
        /// <summary>Access links handed out: signature to owner, path and permission (r, c, w or d).</summary>
        readonly Dictionary<string, (string owner, string path, char permission)> accessLinks =
            new Dictionary<string, (string, string, char)>();

        partial void AddCloudStorageRoutes()
        {
            Map("GET", "/v1/storage/?", r => Owned(r, owner => Response.Json(new { inventory = Inventory(owner) })));
            Map("GET", "/v1/storage/meta/(?<path>.+)", r => Owned(r, owner => Find(owner, r, blob => Response.Json(ProxyMetadata(blob, Path(r))))));
            Map("GET", "/v1/storage/(?<path>.+)", r => Owned(r, owner => Find(owner, r, blob =>
                Response.Json(new { file = blob.File, metadata = ProxyMetadata(blob, Path(r)) }))));
            Map("POST", "/v1/storage/(?<path>.+)", r => Owned(r, owner => ProxyWrite(owner, r)));
            Map("DELETE", "/v1/storage/(?<path>.+)", r => Owned(r, owner => Find(owner, r, blob =>
                Delete(owner, r, blob, (string) JObject.Parse(r.Text)["Md5HashOfFileToDelete"]))));

            Map("GET", "/v2/storage/?", r => Owned(r, owner => Response.Json(new { inventory = Inventory(owner) })));
            foreach (var (method, permission) in new[] { ("GET", 'r'), ("POST", 'c'), ("PUT", 'w'), ("DELETE", 'd') })
                Map(method, "/v2/storage/(?<path>.+)", r => Owned(r, owner => IssueAccessLink(owner, Path(r), permission)));

            Map("PUT", "/blob/(?<path>.+)", r => Linked(r, "cw", (owner, permission) => BlobWrite(owner, permission, r)));
            Map("GET", "/blob/(?<path>.+)", r => Linked(r, "r", (owner, _) => Find(owner, r, blob => BlobResponse(blob, blob.File))));
            Map("HEAD", "/blob/(?<path>.+)", r => Linked(r, "r", (owner, _) => Find(owner, r, blob => BlobResponse(blob, Array.Empty<byte>()))));
            Map("DELETE", "/blob/(?<path>.+)", r => Linked(r, "d", (owner, _) => Find(owner, r, blob => Delete(owner, r, blob, r.Header("if-match")))));
        }

        static string Path(Request r) => Uri.UnescapeDataString(r.Match.Groups["path"].Value);

        static string Md5(byte[] data)
        {
            using var md5 = MD5.Create();
            return Convert.ToBase64String(md5.ComputeHash(data));
        }

        /// <summary>The store of the bearer token; a profile token handed out by the backend opens that profile's store.</summary>
        Response Owned(Request r, Func<string, Response> handle)
        {
            var authorization = r.Header("authorization");
            if (authorization == null || !authorization.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
                return Response.Text("{\"error\":\"unauthorized\"}", 401);
            var token = authorization.Substring(7);
            return handle(Backend.ExternalTokens.TryGetValue(token, out var profile) ? "profile:" + profile : token);
        }

        /// <summary>The paths in a profile's store (what its devices have pushed).</summary>
        public IEnumerable<string> ProfileBlobs(string profile) =>
            blobs.Keys.Where(key => key.StartsWith("profile:" + profile + "|")).Select(key => key.Substring(key.IndexOf('|') + 1)).ToList();

        Response Linked(Request r, string permissions, Func<string, char, Response> handle)
        {
            var signature = r.Query["sig"];
            if (signature == null || !accessLinks.TryGetValue(signature, out var link) || link.path != Path(r) ||
                permissions.IndexOf(link.permission) < 0)
                return Response.Text("{\"error\":\"forbidden\"}", 403);
            return handle(link.owner, link.permission);
        }

        Response Find(string owner, Request r, Func<Blob, Response> handle) =>
            blobs.TryGetValue(owner + "|" + Path(r), out var blob) ? handle(blob) : Response.Text("{\"error\":\"not found\"}", 404);

        Dictionary<string, Dictionary<string, string>> Inventory(string owner) =>
            blobs.Where(pair => pair.Key.StartsWith(owner + "|"))
                 .ToDictionary(pair => pair.Key.Substring(owner.Length + 1), pair => ProxyMetadata(pair.Value, pair.Key.Substring(owner.Length + 1)));

        static Dictionary<string, string> ProxyMetadata(Blob blob, string path)
        {
            var metadata = new Dictionary<string, string>(blob.Metadata)
            {
                ["md5hash"] = blob.Md5,
                ["etag"] = blob.Md5,
                ["content-md5"] = blob.Md5,
                ["createdon"] = blob.CreatedOn.ToString("o"),
                ["last-modified"] = blob.LastModified.ToString("o"),
                ["content-length"] = blob.File.Length.ToString(CultureInfo.InvariantCulture),
                ["filename"] = System.IO.Path.GetFileName(path),
            };
            return metadata;
        }

        /// <summary>Creates or replaces the owner's blob at path; managed metadata is the server's own, never the client's.</summary>
        Blob Store(string owner, string path, byte[] file, IEnumerable<KeyValuePair<string, string>> metadata)
        {
            var now = DateTime.UtcNow;
            var key = owner + "|" + path;
            var created = blobs.TryGetValue(key, out var old) ? old.CreatedOn : now;
            return blobs[key] = new Blob
            {
                File = file,
                Md5 = Md5(file),
                CreatedOn = created,
                LastModified = now,
                Metadata = metadata.Where(pair => !managedMetadata.Contains(pair.Key.ToLowerInvariant()))
                                   .ToDictionary(pair => pair.Key.ToLowerInvariant(), pair => pair.Value),
            };
        }

        /// <summary>
        /// A write names the version it replaces by its MD5 ("identifier"); a new resource is named by the MD5 of its own
        /// content. Anything else is refused with 412.
        /// </summary>
        Response ProxyWrite(string owner, Request r)
        {
            var body = JObject.Parse(r.Text);
            var file = body["file"]?.ToObject<byte[]>() ?? Array.Empty<byte>();
            var identifier = (string) body["identifier"];
            var path = Path(r);
            var exists = blobs.TryGetValue(owner + "|" + path, out var old);
            if (exists ? identifier != old.Md5 : identifier != Md5(file))
                return Response.Text("{\"error\":\"precondition failed\"}", 412);
            var metadata = body["metadata"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>();
            var blob = Store(owner, path, file, metadata);
            return Response.Json(new { pathToResource = path, metadata = ProxyMetadata(blob, path) });
        }

        Response Delete(string owner, Request r, Blob blob, string identifier)
        {
            if (identifier != blob.Md5)
                return Response.Text("{\"error\":\"precondition failed\"}", 412);
            blobs.Remove(owner + "|" + Path(r));
            return Response.Empty(200);
        }

        Response IssueAccessLink(string owner, string path, char permission)
        {
            // The signature is a random GUID that this stub remembers in accessLinks, and Linked
            // looks only at that stored entry (owner, path, permission); the sp value in the link
            // is never read. A real blob service's shared access signature is instead an HMAC over
            // the link's fields, which the service recomputes with its account key.
            var signature = Guid.NewGuid().ToString("N");
            accessLinks[signature] = (owner, path, permission);
            var link = new Uri(BaseUri, "blob/" + Uri.EscapeDataString(path).Replace("%2F", "/") + "?sp=" + permission + "&sig=" + signature);
            return Response.Json(new { Token = link });
        }

        /// <summary>
        /// PUT of a blob: a create link only makes a new blob (409 if it exists), a write link with if-match replaces
        /// that version only (412). content-md5, when sent, must match the body (400).
        /// </summary>
        Response BlobWrite(string owner, char permission, Request r)
        {
            var path = Path(r);
            var exists = blobs.TryGetValue(owner + "|" + path, out var old);
            var ifMatch = r.Header("if-match");
            if (permission == 'c' && exists)
                return Response.Text("{\"error\":\"blob already exists\"}", 409);
            if (ifMatch != null && (!exists || ifMatch != old.Md5))
                return Response.Text("{\"error\":\"condition not met\"}", 412);
            var contentMd5 = r.Header("content-md5");
            if (contentMd5 != null && contentMd5 != Md5(r.Body))
                return Response.Text("{\"error\":\"md5 mismatch\"}", 400);
            var metadata = r.Headers.Where(pair => pair.Key.StartsWith("x-ms-meta-", StringComparison.OrdinalIgnoreCase))
                            .Select(pair => new KeyValuePair<string, string>(pair.Key.Substring(10), pair.Value));
            var blob = Store(owner, path, r.Body, metadata);
            var response = Response.Empty(201);
            AddBlobHeaders(response, blob, false);
            return response;
        }

        static Response BlobResponse(Blob blob, byte[] body)
        {
            var response = new Response { Status = 200, ContentType = "application/octet-stream", Body = body };
            AddBlobHeaders(response, blob, true);
            return response;
        }

        static void AddBlobHeaders(Response response, Blob blob, bool withMetadata)
        {
            // The etag is the content MD5 here, so an if-match header carries an MD5 and equals
            // content-md5; a real blob store's ETag is an opaque version value, not a hash of the
            // content.
            response.Headers["etag"] = blob.Md5;
            response.Headers["content-md5"] = blob.Md5;
            response.Headers["createdon"] = blob.CreatedOn.ToString("R");
            response.Headers["last-modified"] = blob.LastModified.ToString("R");
            if (withMetadata)
                foreach (var pair in blob.Metadata)
                    response.Headers["x-ms-meta-" + pair.Key] = pair.Value;
        }
    }
}
