/*
 * Unity asset holding the parts of a backend address as inspector fields, plus a test toggle that
 * builds a URI from them when the asset is edited.
 */
using UnityEngine;

namespace TalreLin.AccountServices.Backend
{
    public class BackendEnvironment : ScriptableObject
    {
        public string scheme = "https";
        public string domain = "talrelin";
        public string subdomain;
        public string topLevelDomain;
        public string port;
        public string url;
        public string path;
        public bool test;

        private void OnValidate()
        {
            // The test flag works as an inspector button: ticking it runs the block once and
            // resets it to false, so it must be ticked again to repeat.
            if (test)
            {
                test = false;

                var uriBuilder = new System.UriBuilder();
                uriBuilder.Scheme = scheme;
                uriBuilder.Host = domain + "." + topLevelDomain + "." + topLevelDomain;
            }
        }
    }
}
