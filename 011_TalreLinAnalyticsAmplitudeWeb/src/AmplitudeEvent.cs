/*
 * Holds one analytics event in the JSON shape the HTTP API body expects. Newtonsoft writes the
 * private type, properties and time fields under their JsonProperty names, and the user and device
 * fields are read on demand from a private copy of the user state. Null strings are left out of
 * the JSON, while time, being a long, is always written. The constructors snapshot the user state,
 * so properties set after an event is logged do not change that event.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Zenject;

namespace TalreLin.Analytics.AmplitudeWeb
{
	[Serializable]
	public class AmplitudeEvent
	{
		/// <summary>
		/// Has no JsonProperty, so it is not written itself; the getters below expose its parts.
		/// </summary>
		private AmplitudeUserState userState;
        
        [JsonProperty(PropertyName = "event_type", NullValueHandling = NullValueHandling.Ignore)]
        private string eventType;
        
        [JsonProperty(PropertyName = "event_properties", NullValueHandling = NullValueHandling.Ignore)]
        private Dictionary<string, object> eventProperties;
        
        [JsonProperty(PropertyName = "time", NullValueHandling = NullValueHandling.Ignore)]
        private long time;
        
        [JsonProperty(PropertyName = "user_id", NullValueHandling = NullValueHandling.Ignore)]
        public string UserId => userState.GeneralUserProperties.userId;
        
        [JsonProperty(PropertyName = "device_id", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceId => userState.GeneralUserProperties.deviceId;
        
        [JsonProperty(PropertyName = "user_properties", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, object> CustomUserProperties => userState.CustomUserProperties;
        
        [JsonProperty(PropertyName = "platform", NullValueHandling = NullValueHandling.Ignore)]
        public string Platform => userState.GeneralUserProperties.platform;       
        
        [JsonProperty(PropertyName = "os_name", NullValueHandling = NullValueHandling.Ignore)]
        public string OsName => userState.GeneralUserProperties.osName;       
        
        [JsonProperty(PropertyName = "os_version", NullValueHandling = NullValueHandling.Ignore)]
        public string OsVersion => userState.GeneralUserProperties.osVersion;
        
        [JsonProperty(PropertyName = "country", NullValueHandling = NullValueHandling.Ignore)]
        public string Country => userState.GeneralUserProperties.country;      
        
        [JsonProperty(PropertyName = "language", NullValueHandling = NullValueHandling.Ignore)]
        public string Language => userState.GeneralUserProperties.language;
        
        
        [JsonProperty(PropertyName = "device_model", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceModel => userState.GeneralUserProperties.deviceModel;
        
        [JsonProperty(PropertyName = "device_brand", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceBrand => userState.GeneralUserProperties.deviceBrand;
        
        [JsonProperty(PropertyName = "device_manufacturer", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceManufacturer => userState.GeneralUserProperties.deviceManufacturer;

        [JsonIgnore]
        public AmplitudeGeneralUserProperties GeneralUserProperties => userState.GeneralUserProperties;
        
        public Dictionary<string, object> EventProperties
        {
	        get
	        {
		        return eventProperties;
	        }
        }

        public string EventType
        {
	        get
	        {
		        return eventType;
	        }
        }

        [JsonIgnore]
        public long Time
        {
	        get
	        {
		        return time;
	        }
        }

        /// <summary>
        /// Stamps the event with the current time in milliseconds since the Unix epoch; wrapping
        /// DateTime.Now in a DateTimeOffset applies the local offset, so the result is the same in
        /// any time zone.
        /// </summary>
        public AmplitudeEvent(string eventType, Dictionary<string, object> eventProperties, AmplitudeUserState userState)
	        : this(eventType, eventProperties, userState, new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds())
        {
        }

        public AmplitudeEvent(string eventType, Dictionary<string, object> eventProperties, AmplitudeUserState userState, long time)
        {
	        this.eventType = eventType;
	        this.eventProperties = eventProperties;
	        // Clone copies the general properties struct and the custom property dictionary, so
	        // later SetUserProperty calls do not change this event; the eventProperties dictionary
	        // is kept by reference instead. Clone calls ToDictionary, so a null
	        // CustomUserProperties throws here.
	        this.userState = userState.Clone();
	        this.time = time;
        }
	}
}
