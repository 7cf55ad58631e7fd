// Stand-in for the servers that the project's HTTP clients call, written for this project from its callers:
// one in-memory HTTP server on 127.0.0.1. Each area (backend and OAuth, cloud storage, analytics, reports) adds its
// routes in its own file through a partial Add...Routes method.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LocalServer
{
    public sealed class Request
    {
        public string Method;
        public string Path;
        public Match Match;
        public NameValueCollectionWrapper Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body;
        public string Text => Body == null ? "" : Encoding.UTF8.GetString(Body);
        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;
    }

    public sealed class NameValueCollectionWrapper
    {
        readonly System.Collections.Specialized.NameValueCollection values;
        public NameValueCollectionWrapper(System.Collections.Specialized.NameValueCollection values) => this.values = values;
        public string this[string key] => values[key];
    }

    public sealed class Response
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = Array.Empty<byte>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Response Json(object value, int status = 200) =>
            Text(Newtonsoft.Json.JsonConvert.SerializeObject(value), status);
        public static Response Text(string text, int status = 200, string contentType = "application/json") =>
            new Response { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text ?? "") };
        public static Response Empty(int status) => new Response { Status = status };
    }

    public sealed partial class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<(string method, Regex path, Func<Request, Response> handler)> routes =
            new List<(string, Regex, Func<Request, Response>)>();

        /// <summary>Every request received, in order: method and path.</summary>
        public List<string> Log { get; } = new List<string>();
        public Uri BaseUri { get; }

        Server(int port)
        {
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add(BaseUri.ToString());
            AddBackendRoutes();
            AddCloudStorageRoutes();
            AddAnalyticsRoutes();
            AddReportRoutes();
        }

        partial void AddBackendRoutes();
        partial void AddCloudStorageRoutes();
        partial void AddAnalyticsRoutes();
        partial void AddReportRoutes();

        /// <summary>Starts a server on a free port of 127.0.0.1 (or the given one).</summary>
        public static Server Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new Server(port);
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        public void Map(string method, string pathPattern, Func<Request, Response> handler) =>
            routes.Add((method, new Regex("^" + pathPattern + "$"), handler));

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var http = context.Request;
            var request = new Request
            {
                Method = http.HttpMethod,
                Path = http.Url.AbsolutePath,
                Query = new NameValueCollectionWrapper(http.QueryString),
            };
            foreach (string key in http.Headers.AllKeys) request.Headers[key] = http.Headers[key];
            using (var body = new MemoryStream())
            {
                http.InputStream.CopyTo(body);
                request.Body = body.ToArray();
            }
            lock (Log) Log.Add(request.Method + " " + request.Path);

            Response response = null;
            try
            {
                foreach (var (method, path, handler) in routes)
                {
                    if (method != request.Method) continue;
                    var match = path.Match(request.Path);
                    if (!match.Success) continue;
                    request.Match = match;
                    lock (routes) response = handler(request);
                    break;
                }
                response ??= Response.Text("{\"error\":\"not found\"}", 404);
            }
            catch (Exception e)
            {
                response = Response.Text(e.Message, 500, "text/plain");
            }

            var output = context.Response;
            output.StatusCode = response.Status;
            output.ContentType = response.ContentType;
            foreach (var header in response.Headers) output.Headers[header.Key] = header.Value;
            output.ContentLength64 = response.Body.Length;
            output.OutputStream.Write(response.Body, 0, response.Body.Length);
            output.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
