/*
 * Holds a token endpoint answer in private fields named after the JSON keys, so JsonUtility can
 * fill them, and exposes them through read-only properties that Json.NET skips. Expiry is derived
 * from the issue time plus the lifetime.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// Token endpoint answer; the field names are those of the OAuth2 JSON response. IssuedAt is set
    /// on receipt, since the response gives only the lifetime.
    /// </summary>
    [Serializable]
    public class AuthorizationToken
    {
        [SerializeField] private string access_token;
        [SerializeField] private int expires_in;
        [SerializeField] private string refresh_token;
        [SerializeField] private string scope;
        [SerializeField] private string token_type;
        /// <summary>
        /// Whole seconds since the Unix epoch in UTC; the default 0 reads back as the epoch itself.
        /// </summary>
        [SerializeField] private long issued_at;

        public AuthorizationToken() { }

        public AuthorizationToken(string accessToken, string tokenType, int expiresIn, string refreshToken, string scope)
        {
            access_token = accessToken;
            token_type = tokenType;
            expires_in = expiresIn;
            refresh_token = refreshToken;
            this.scope = scope;
            IssuedAt = DateTime.UtcNow;
        }

        [JsonIgnore] public string AccessToken => access_token;
        [JsonIgnore] public int ExpiresIn => expires_in;
        [JsonIgnore] public string TokenType => token_type;
        /// <summary>
        /// An empty or null scope gives an empty array, and "read write" gives two entries.
        /// </summary>
        [JsonIgnore] public string[] Scope => string.IsNullOrEmpty(scope) ? new string[0] : scope.Split(' ');

        [JsonIgnore]
        public string RefreshToken
        {
            get => refresh_token;
            internal set => refresh_token = value;
        }

        [JsonIgnore]
        public DateTime IssuedAt
        {
            get => DateTimeOffset.FromUnixTimeSeconds(issued_at).UtcDateTime;
            internal set => issued_at = new DateTimeOffset(value.ToUniversalTime()).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Example: issued at 10:00:00 UTC with expires_in 3600, Expired turns true from 11:00:00
        /// on.
        /// </summary>
        [JsonIgnore] public bool Expired => DateTime.UtcNow >= IssuedAt.AddSeconds(ExpiresIn);
    }
}
