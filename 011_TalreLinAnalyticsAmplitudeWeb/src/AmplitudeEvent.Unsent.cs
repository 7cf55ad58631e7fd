/*
 * Converts an AmplitudeEvent into a plain serializable UnsentEvent and back, so that queued events
 * can be stored between sessions. Each property becomes one text line: the key, the type name and
 * the invariant-culture value, joined by semicolons. Reading a line turns the type name back into
 * a converter for the value. The event's original time travels with it through the round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Zenject;
// ReSharper disable InconsistentNaming

namespace TalreLin.Analytics.AmplitudeWeb
{
	[Serializable]
	public class UnsentEvent
	{
		public string eventType;
		public long date;
		
		public AmplitudeGeneralUserProperties generalUserProperties;
		
		/// <summary>
		/// One encoded line per property, in the form CreateAmplitudePropertyString writes.
		/// </summary>
		public List<string> eventProperties;
		public List<string> userProperties;
	}

	public static class AmplitudeEventConversion
	{
		/// <summary>
		/// Example: key level with value 3 gives level;System.Int32;3. A null value is written
		/// under System.String as the text null, so it reads back as that text. A value of any type
		/// not listed below is written under System.String, using its formatted text.
		/// </summary>
		public static string CreateAmplitudePropertyString(KeyValuePair<string, object> pair)
		{
			if (pair.Value == null) 
				return $"{pair.Key};{typeof(string)};null";

			var valueType = pair.Value.GetType();

			if (valueType != typeof(int)
				&& valueType != typeof(bool)
				&& valueType != typeof(string)
				&& valueType != typeof(float)
				&& valueType != typeof(long)
				&& valueType != typeof(float)
				&& valueType != typeof(double))
			{
				valueType = typeof(string);
			}
			
			return $"{pair.Key};{valueType};{string.Format(CultureInfo.InvariantCulture, "{0}", pair.Value)}";
		}
		
		public static KeyValuePair<string, object> CreateAmplitudePropertyKeyValuePair(string amplitudePropertyString)
		{
			// Splitting into at most three parts lets the value keep its own semicolons; the key
			// cannot contain one, since the first semicolon ends it.
			var split = amplitudePropertyString.Split(new[] { ';' }, 3);
			var key = split[0];
			var value = TypeDescriptor.GetConverter(Type.GetType(split[1])).ConvertFrom(null, CultureInfo.InvariantCulture, split[2]);
			
			return new KeyValuePair<string, object>(key, value);
		}

		static Dictionary<string, object> CreateAmplitudePropertyDictionary(IEnumerable<string> amplitudePropertyStrings)
		{
			var dic = new Dictionary<string, object>();

			foreach (var line in amplitudePropertyStrings)
			{
				var property = CreateAmplitudePropertyKeyValuePair(line);
				// Add throws on a repeated key; lines made by ToUnsentEvent come from a
				// dictionary, so their keys are distinct.
				dic.Add(property.Key, property.Value);
			}

			return dic;
		}

		public static UnsentEvent ToUnsentEvent(this AmplitudeEvent amplitudeEvent)
		{
			var unsentEvent = new UnsentEvent
			{
				eventType = amplitudeEvent.EventType,
				eventProperties = amplitudeEvent.EventProperties.Select(CreateAmplitudePropertyString).ToList(),
				userProperties = amplitudeEvent.CustomUserProperties.Select(CreateAmplitudePropertyString).ToList(),
				generalUserProperties = amplitudeEvent.GeneralUserProperties,
				date = amplitudeEvent.Time
			};
			
			return unsentEvent;
		}

		public static AmplitudeEvent ToAmplitudeEvent(this UnsentEvent unsentEvent)
		{
			var userState = new AmplitudeUserState
			{
				GeneralUserProperties = unsentEvent.generalUserProperties,
				CustomUserProperties = CreateAmplitudePropertyDictionary(unsentEvent.userProperties),
			};

			var eventProperties = CreateAmplitudePropertyDictionary(unsentEvent.eventProperties);
			// Passing the stored date keeps the event's original time rather than the time it was
			// loaded.
			var analyticsEvent = new AmplitudeEvent(unsentEvent.eventType, eventProperties, userState, unsentEvent.date);
			
			return analyticsEvent;
		}
	}
}
