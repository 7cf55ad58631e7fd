/*
 * Carries the fixed user and device fields exposed on each event, with value equality over all ten
 * strings. Because it is a struct, assigning it copies every field, which lets a cloned user state
 * stay independent of the live one.
 */
using System;

namespace TalreLin.Analytics.AmplitudeWeb
{
	[Serializable]
	public struct AmplitudeGeneralUserProperties : IEquatable<AmplitudeGeneralUserProperties>
	{
		public string userId;
		public string deviceId;
		public string platform;             
		public string osName;
		public string osVersion;
		public string country;
		public string language;
		public string deviceModel;
		public string deviceBrand;
		public string deviceManufacturer;

		public bool Equals(AmplitudeGeneralUserProperties other)
		{
			// Strings compare by ordinal value and two nulls count as equal, so a default instance
			// equals any instance whose fields are all null.
			return userId == other.userId 
			       && deviceId == other.deviceId 
			       && platform == other.platform 
			       && osName == other.osName 
			       && osVersion == other.osVersion 
			       && country == other.country 
			       && language == other.language 
			       && deviceModel == other.deviceModel 
			       && deviceBrand == other.deviceBrand 
			       && deviceManufacturer == other.deviceManufacturer;
		}

		public override bool Equals(object obj)
		{
			if (obj is AmplitudeGeneralUserProperties)
			{
				var amplitudeGeneralUserProperties = (AmplitudeGeneralUserProperties)obj;
				return Equals(amplitudeGeneralUserProperties);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiply by 397 wrap on overflow instead of throwing; each null
			// field adds 0, so a default instance hashes to 0.
			unchecked
			{
				var hashCode = (userId != null ? userId.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (deviceId != null ? deviceId.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (platform != null ? platform.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (osName != null ? osName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (osVersion != null ? osVersion.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (country != null ? country.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (language != null ? language.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (deviceModel != null ? deviceModel.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (deviceBrand != null ? deviceBrand.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (deviceManufacturer != null ? deviceManufacturer.GetHashCode() : 0);
				return hashCode;
			}
		}
	}
}
