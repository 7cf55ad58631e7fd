// Stand-in for the OAuth sign-in server and the user backend REST API that 013/007/029/017 and 025 call, written for
// this project from its callers: an OAuth2 authorization-code server (authorize, token with refresh, revoke, session
// logout) and the /api/v2 endpoints (me, claims, profiles, profile token, groups, join by code, reports), all in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServer
{
    public sealed class BackendClaim
    {
        public string id, name, type;
    }

    public sealed class BackendUser
    {
        public string id, username;
        [JsonIgnore] public bool teacher;
        [JsonIgnore] public List<BackendClaim> claims = new List<BackendClaim>();
    }

    public sealed class BackendGroup
    {
        public string id, name, code;
        [JsonIgnore] public string owner;
        public List<BackendUser> profiles = new List<BackendUser>();
    }

    /// <summary>What the backend holds. Tests add clients, users and groups, and read what was written.</summary>
    public sealed class BackendState
    {
        public readonly Dictionary<string, string> Clients = new Dictionary<string, string>();
        public readonly Dictionary<string, BackendUser> Users = new Dictionary<string, BackendUser>();
        public readonly List<BackendGroup> Groups = new List<BackendGroup>();
        public readonly List<JObject> Reports = new List<JObject>();
        public int AccessTokenLifetime = 3600;

        internal readonly Dictionary<string, (string user, string client, string redirectUri)> Codes = new Dictionary<string, (string, string, string)>();
        internal readonly Dictionary<string, (string user, string grant, DateTime expires)> AccessTokens = new Dictionary<string, (string, string, DateTime)>();
        internal readonly Dictionary<string, (string user, string client, string grant)> RefreshTokens = new Dictionary<string, (string, string, string)>();
        internal readonly Dictionary<string, string> ExternalTokens = new Dictionary<string, string>();

        public BackendUser AddUser(string id, string username, bool teacher = false)
        {
            var user = new BackendUser { id = id, username = username, teacher = teacher };
            Users[id] = user;
            return user;
        }

        public BackendGroup AddGroup(string id, string name, string code, string owner)
        {
            var group = new BackendGroup { id = id, name = name, code = code, owner = owner };
            Groups.Add(group);
            return group;
        }
    }

    public sealed partial class Server
    {
        public BackendState Backend { get; } = new BackendState();

        static string NewToken() => Guid.NewGuid().ToString("N");

        static Response Error(string error, int status) => Response.Json(new { error }, status);

        static Response Redirect(string location)
        {
            var response = Response.Empty(302);
            response.Headers["Location"] = location;
            return response;
        }

        partial void AddBackendRoutes()
        {
            var b = Backend;

            // Stands in for the sign-in page: the "login" parameter names the user who signs in.
            Map("GET", "/oauth/authorize", r =>
            {
                var redirectUri = r.Query["redirect_uri"];
                if (r.Query["response_type"] != "code" || !b.Clients.ContainsKey(r.Query["client_id"] ?? "") || string.IsNullOrEmpty(redirectUri))
                    return Error("invalid_request", 400);
                var separator = redirectUri.Contains("?") ? "&" : "?";
                var state = Uri.EscapeDataString(r.Query["state"] ?? "");
                var login = r.Query["login"];
                if (login == null || !b.Users.ContainsKey(login))
                    return Redirect($"{redirectUri}{separator}error=access_denied&state={state}");
                var code = NewToken();
                b.Codes[code] = (login, r.Query["client_id"], redirectUri);
                return Redirect($"{redirectUri}{separator}code={code}&state={state}");
            });

            Map("POST", "/oauth/token", r =>
            {
                var form = HttpUtility.ParseQueryString(r.Text);
                var client = form["client_id"] ?? "";
                if (!b.Clients.TryGetValue(client, out var secret) || secret != form["client_secret"])
                    return Error("invalid_client", 401);
                string user;
                switch (form["grant_type"])
                {
                    case "authorization_code":
                        if (!b.Codes.TryGetValue(form["code"] ?? "", out var grantCode) || grantCode.client != client || grantCode.redirectUri != form["redirect_uri"])
                            return Error("invalid_grant", 400);
                        b.Codes.Remove(form["code"]);
                        user = grantCode.user;
                        break;
                    case "refresh_token":
                        if (!b.RefreshTokens.TryGetValue(form["refresh_token"] ?? "", out var grant) || grant.client != client)
                            return Error("invalid_grant", 400);
                        // Refresh tokens are single use: the old one is replaced by the one issued now.
                        b.RefreshTokens.Remove(form["refresh_token"]);
                        user = grant.user;
                        break;
                    default:
                        return Error("unsupported_grant_type", 400);
                }
                var grantId = NewToken();
                var access = NewToken();
                var refresh = NewToken();
                b.AccessTokens[access] = (user, grantId, DateTime.UtcNow.AddSeconds(b.AccessTokenLifetime));
                b.RefreshTokens[refresh] = (user, client, grantId);
                return Response.Json(new { access_token = access, token_type = "Bearer", expires_in = b.AccessTokenLifetime, refresh_token = refresh, scope = "" });
            });

            // RFC 7009: revoking a refresh token ends its grant; unknown tokens still answer 200.
            Map("POST", "/oauth/revoke", r =>
            {
                var token = HttpUtility.ParseQueryString(r.Text)["token"] ?? "";
                string grantId = null;
                if (b.RefreshTokens.TryGetValue(token, out var grant)) grantId = grant.grant;
                else if (b.AccessTokens.TryGetValue(token, out var access)) grantId = access.grant;
                foreach (var key in b.RefreshTokens.Where(t => t.Value.grant == grantId).Select(t => t.Key).ToList()) b.RefreshTokens.Remove(key);
                foreach (var key in b.AccessTokens.Where(t => t.Value.grant == grantId).Select(t => t.Key).ToList()) b.AccessTokens.Remove(key);
                return Response.Empty(200);
            });

            Map("GET", "/oauth/logout", r => Response.Text("signed out", 200, "text/plain"));

            Map("GET", "/api/v2/me", r => Authorized(r, user => Response.Json(user)));

            Map("GET", "/api/v2/claims", r => Authorized(r, user => Response.Json(user.claims)));

            Map("GET", "/api/v2/profiles/([^/]+)", r => Authorized(r, user =>
                StudentFor(user, r.Match.Groups[1].Value, out var student) ?? Response.Json(student)));

            Map("PUT", "/api/v2/profiles/([^/]+)", r => Authorized(r, user =>
            {
                var error = StudentFor(user, r.Match.Groups[1].Value, out var student, own: true);
                if (error != null) return error;
                student.username = (string)JObject.Parse(r.Text)["username"];
                return Response.Json(student);
            }));

            // The token that a profile's own cloud storage accepts: for the student or a teacher of one of its groups.
            Map("GET", "/api/v2/profiles/([^/]+)/token", r => Authorized(r, user =>
            {
                var id = r.Match.Groups[1].Value;
                if (!b.Users.TryGetValue(id, out var student) || student.teacher) return Error("not_found", 404);
                if (user.id != id && !b.Groups.Any(g => g.owner == user.id && g.profiles.Contains(student))) return Error("forbidden", 403);
                var token = NewToken();
                b.ExternalTokens[token] = id;
                return Response.Text(token, 200, "text/plain");
            }));

            Map("GET", "/api/v2/groups", r => Authorized(r, user =>
                Response.Json(b.Groups.Where(g => g.owner == user.id || g.profiles.Contains(user)))));

            Map("POST", "/api/v2/groups/join", r => Authorized(r, user =>
            {
                if (user.teacher) return Error("forbidden", 403);
                var code = (string)JObject.Parse(r.Text)["group_code"];
                var group = b.Groups.FirstOrDefault(g => g.code == code);
                if (group == null) return Error("not_found", 404);
                if (!group.profiles.Contains(user)) group.profiles.Add(user);
                return Response.Json(group);
            }));

            Map("GET", "/api/v2/groups/([^/]+)", r => Authorized(r, user =>
            {
                var group = b.Groups.FirstOrDefault(g => g.id == r.Match.Groups[1].Value);
                if (group == null) return Error("not_found", 404);
                return group.owner == user.id || group.profiles.Contains(user) ? Response.Json(group) : Error("forbidden", 403);
            }));

            Map("POST", "/api/v2/groups/([^/]+)/profiles", r => Authorized(r, user =>
            {
                var group = b.Groups.FirstOrDefault(g => g.id == r.Match.Groups[1].Value);
                if (group == null) return Error("not_found", 404);
                if (group.owner != user.id) return Error("forbidden", 403);
                if (!b.Users.TryGetValue((string)JObject.Parse(r.Text)["profile_id"] ?? "", out var student) || student.teacher) return Error("not_found", 404);
                if (!group.profiles.Contains(student)) group.profiles.Add(student);
                return Response.Json(group);
            }));

            Map("POST", "/api/v2/reports", r => Authorized(r, user =>
            {
                var report = JObject.Parse(r.Text);
                if (!b.Users.ContainsKey((string)report["profile_id"] ?? "")) return Error("not_found", 404);
                b.Reports.Add(report);
                return Response.Json(new { id = b.Reports.Count }, 201);
            }));
        }

        Response Authorized(Request request, Func<BackendUser, Response> handler)
        {
            var header = request.Header("Authorization") ?? "";
            var token = header.StartsWith("Bearer ") ? header.Substring(7) : "";
            if (!Backend.AccessTokens.TryGetValue(token, out var access) || access.expires <= DateTime.UtcNow || !Backend.Users.TryGetValue(access.user, out var user))
                return Error("unauthorized", 401);
            return handler(user);
        }

        /// <summary>Students read and write profiles through their teacher; a student may only update their own (own).</summary>
        Response StudentFor(BackendUser user, string id, out BackendUser student, bool own = false)
        {
            if (!Backend.Users.TryGetValue(id, out student) || student.teacher) return Error("not_found", 404);
            return user.teacher || own && user.id == id ? null : Error("forbidden", 403);
        }
    }
}
