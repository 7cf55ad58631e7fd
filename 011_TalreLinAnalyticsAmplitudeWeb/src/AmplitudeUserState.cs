/*
 * Holds the user properties that each AmplitudeEvent snapshots, plus the copy helper the event
 * constructor uses.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace TalreLin.Analytics.AmplitudeWeb
{
    public class AmplitudeUserState
    {
        /// <summary>
        /// A field rather than a property, so callers can assign members of this struct in place.
        /// </summary>
        public AmplitudeGeneralUserProperties GeneralUserProperties;
        public Dictionary<string, object> CustomUserProperties { get; set; }

        public AmplitudeUserState()
        {
        }
    }

    internal static class AmplitudeUserStateExtension
    {
        public static AmplitudeUserState Clone(this AmplitudeUserState state)
        {
            return new AmplitudeUserState
            {
                GeneralUserProperties = state.GeneralUserProperties,
                CustomUserProperties = state.CustomUserProperties.ToDictionary(p => p.Key, p => p.Value)
            };
        }
    }
}
