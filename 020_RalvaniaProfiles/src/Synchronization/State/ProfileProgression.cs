/*
 * Serializable progress record kept on a profile: how far the player has got, a data generation
 * counter and a data format number. Metadata turns it into a string dictionary used as commit
 * metadata, and the static helpers read progression and generation back out of such a dictionary;
 * ProfileStateManagerStub.Commit compares commits through those helpers. Equality and hashing use
 * the three fields only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralvania.CloudStorage.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ralvania.Profiles.Synchronization.State
{
    [Serializable]
    public class ProfileProgression : IProfileMetadata, IEquatable<IProfileMetadata>, IEquatable<ProfileProgression>
    {
        public const string Progression = "progression";
        public const string DataGeneration = "data_generation";
        public const string DataFormatInt = "data_format_int";
        public const string AppVersion = "app_version";

        public float progression;
        public int dataGeneration;
        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the old name dataFormatVersion
        /// into this field.
        /// </summary>
        [FormerlySerializedAs("dataFormatVersion")] public int dataFormatInt;

        public ProfileProgression()
        {
        }

        public ProfileProgression(float progression, int dataGeneration, int dataFormatInt)
        {
            this.progression = progression;
            this.dataGeneration = dataGeneration;
            this.dataFormatInt = dataFormatInt;
        }

        /// <summary>
        /// Throws if the key is missing or the text is not a number; invariant culture matches how
        /// Metadata writes it, so "0.5" reads back the same whatever the device locale.
        /// </summary>
        public static float GetProgression(IDictionary<string, string> metadata) => float.Parse(metadata[Progression], CultureInfo.InvariantCulture);

        public static int GetDataGeneration(IDictionary<string, string> metadata) => int.Parse(metadata[DataGeneration], CultureInfo.InvariantCulture);

        /// <summary>
        /// A new dictionary is built on each read, so last-modified holds the local time of that
        /// read; Equals ignores it, together with the app version.
        /// </summary>
        public IDictionary<string, string> Metadata => new Dictionary<string, string>
                                                       {
                                                           { Progression, progression.ToString(CultureInfo.InvariantCulture) },
                                                           { DataGeneration, dataGeneration.ToString(CultureInfo.InvariantCulture) },
                                                           { DataFormatInt, dataFormatInt.ToString(CultureInfo.InvariantCulture) },
                                                           { "last-modified", CloudStorageUtility.SerializeDateTime(DateTime.Now) },
                                                           { AppVersion, Application.version }
                                                       };

        public bool Equals(IProfileMetadata other) => Equals(other as ProfileProgression);

        public bool Equals(ProfileProgression other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return progression.Equals(other.progression) && dataGeneration == other.dataGeneration && dataFormatInt == other.dataFormatInt;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ProfileProgression)obj);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so the progression hash is multiplied by 397 and
            // then both integers are XORed in; it uses the same fields as Equals and so agrees
            // with it.
            return progression.GetHashCode() * 397 ^ dataGeneration ^ dataFormatInt;
        }
    }
}
