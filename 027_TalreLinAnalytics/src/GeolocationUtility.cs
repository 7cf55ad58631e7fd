/*
 * Defines the JSON shape of a geolocation lookup (a country code, a region code and a nested EU
 * flag) and deserializes it with Unity's JsonUtility.
 */
using System;
using UnityEngine;

namespace TalreLin.Analytics
{
    public class GeolocationUtility
    {
        private const string url = "https://api.ipstack.com/check?access_key=YOUR_IPSTACK_ACCESS_KEY";
    
        public static IObservable<GeolocationInformation> GetGeolocationInformations()
        {
            return null;
        }

        private static GeolocationInformation DeserializeGeolocationInformations(string json)
        {
            try
            {
                // A parse failure is logged and then rethrown to the caller.
                return JsonUtility.FromJson<GeolocationInformation>(json);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw e;
            }
        }
    }

    [Serializable]
    public class GeolocationInformation
    {
        /// <summary>
        /// JsonUtility matches fields by name, so these snake_case names must equal the JSON keys.
        /// </summary>
        public string country_code;
        public string region_code;
        public LocationInformation location;
    }

    [Serializable]
    public class LocationInformation
    {
        public bool is_eu;
    }
}
