// Stand-in for the Unium automation server (gw.unium): the HTTP route table and the component that serves it
// on 127.0.0.1. Written for this project from its callers (001 Unium/UniumInstaller, UniumUtility).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;

namespace gw.unium
{
    /// <summary>A request being answered: its path, and the reply written back.</summary>
    public partial class RequestAdapter
    {
        readonly HttpListenerContext context;
        public RequestAdapter(HttpListenerContext context) { this.context = context; Path = context.Request.Url.AbsolutePath; }
        public string Path { get; }
        public void Reply(string body) => Write(200, body);
        public void Reject(int status) => Write(status, "");

        void Write(int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public delegate void RouteHandler(RequestAdapter request, string path);

    /// <summary>Routes by path prefix; the longest prefix that matches wins.</summary>
    public partial class Routes
    {
        readonly Dictionary<string, RouteHandler> handlers = new Dictionary<string, RouteHandler>();
        public void Add(string path, RouteHandler handler) { lock (handlers) handlers[path] = handler; }

        public bool Dispatch(RequestAdapter request)
        {
            KeyValuePair<string, RouteHandler>? best = null;
            lock (handlers)
                foreach (var route in handlers)
                    if (request.Path.StartsWith(route.Key, StringComparison.Ordinal) && (best == null || route.Key.Length > best.Value.Key.Length))
                        best = route;
            if (best == null) return false;
            best.Value.Value(request, request.Path.Substring(best.Value.Key.Length));
            return true;
        }
    }

    public static partial class Unium
    {
        public static Routes RoutesHTTP { get; } = new Routes();
    }

    /// <summary>Serves Unium.RoutesHTTP on 127.0.0.1:Port while enabled; requests are answered in Update.</summary>
    public partial class UniumComponent : MonoBehaviour
    {
        [SerializeField] int port = 8342;
        HttpListener listener;
        readonly Queue<HttpListenerContext> pending = new Queue<HttpListenerContext>();

        public int Port => port;

        void OnEnable()
        {
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Accept();
        }

        void Accept()
        {
            listener.BeginGetContext(result =>
            {
                try { var context = listener.EndGetContext(result); lock (pending) pending.Enqueue(context); Accept(); }
                catch (Exception) { }
            }, null);
        }

        void Update()
        {
            while (true)
            {
                HttpListenerContext context;
                lock (pending) { if (pending.Count == 0) return; context = pending.Dequeue(); }
                var request = new RequestAdapter(context);
                if (!Unium.RoutesHTTP.Dispatch(request)) request.Reject(404);
            }
        }

        void OnDisable()
        {
            listener?.Close();
            listener = null;
        }
    }
}
