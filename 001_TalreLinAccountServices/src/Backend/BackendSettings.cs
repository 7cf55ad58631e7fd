/*
 * Serializable backend configuration of a host and OAuth settings, with a helper that copies an
 * instance through JSON.
 */
using System;
using VALROVIA.Backend.OAuth;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.AccountServices.Backend
{
    [Serializable]
    public class BackendSettings
    {
        /// <summary>
        /// Keeps data saved under the old field name endPointAPI loading into host.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("endPointAPI")]
        public string host = "api.backend.example";
        
        [SerializeField]
        public OAuthSettings oauthSettings;

        /// <summary>
        /// Copies by JSON round trip, so only fields JsonUtility serializes reach the copy; the
        /// fresh instance starts from its defaults, which the JSON then overwrites.
        /// </summary>
        public static BackendSettings Clone(BackendSettings settings)
        {
            string serializedSettings = JsonUtility.ToJson(settings);
            var clonedSettings = new BackendSettings();
            JsonUtility.FromJsonOverwrite(serializedSettings, clonedSettings);
            return clonedSettings;
        }
    }
}
