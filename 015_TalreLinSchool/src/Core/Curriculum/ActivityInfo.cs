/*
 * Holds one curriculum activity as Unity-serializable data: its name, configuration, advancement
 * and tool type, tracking flag, achievement list and optional sandbox questions, plus a link back
 * to its owning session, through which the curriculum is reached. Identity is the name and
 * configuration pair alone, so equality, hashing and both operators ignore every other field.
 */
namespace TalreLin.School.Core.Curriculum
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using UnityEngine;

    [Serializable]
    public class ActivityInfo : IEquatable<ActivityInfo>, IActivityInfo
    {
        public SandboxQuestions SandboxQuestions
        {
            get => sandboxQuestions;
            set => sandboxQuestions = value;
        }

        public int Index => this.GetIndex();

        [SerializeField]
        private string name;

        public string Name => name;

        [SerializeField]
        private string configuration;

        public string ConfigurationName => configuration;

        [SerializeField]
        private ActivityAdvancementType advancementType;
        public ActivityAdvancementType AdvancementType => advancementType;

        [SerializeField]
        private ActivityToolType toolType;

        public ActivityToolType ToolType => toolType;

        [SerializeField]
        private bool trackingDisabled;

        public bool TrackingDisabled => trackingDisabled;

        [SerializeField]
        private List<string> achievements;
        public List<string> Achievements => achievements;

        /// <summary>
        /// SerializeReference lets Unity store this interface-typed field together with its
        /// concrete type.
        /// </summary>
        [SerializeReference]
        private ISessionInfo session;

        /// <summary>
        /// Reads through the session, so this works only after Session has been assigned; the
        /// constructor leaves it null.
        /// </summary>
        public ICurriculum Curriculum => session.Curriculum;

        public ISessionInfo Session { get => session; internal set => session = value; }

        [SerializeField]
        private SandboxQuestions sandboxQuestions;

        public ActivityInfo(string name, string configuration, ActivityAdvancementType advancementType,
            ActivityToolType toolType,
            ActivityTrackingMode trackingMode,
            IEnumerable<string> achievements = null)
        {
            this.name = name;
            this.configuration = configuration;
            this.advancementType = advancementType;
            this.toolType = toolType;
            // Only Disabled is remembered; every other tracking mode becomes false and cannot be
            // told apart later.
            this.trackingDisabled = (trackingMode == ActivityTrackingMode.Disabled);
            // Copies into a new list so later changes to the caller's collection don't reach this
            // object; null gives an empty list.
            this.achievements = achievements != null ? new List<string>(achievements) : new List<string>();
        }

        public override string ToString() =>
            new StringBuilder()
                .Append(this.FullyQualifiedNameWithTracking())
                .Append(' ')
                .Append(AdvancementType)
                .ToString();

        #region IEquatable<ActivityInfo>

        public bool Equals(ActivityInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two activities with equal name and configuration are equal even if their tool type,
            // achievements or session differ.
            return name == other.name && configuration == other.configuration;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance never equals a base
            // ActivityInfo through this overload.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((ActivityInfo) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR keeps swapped name and configuration values
                // from hashing alike, and unchecked lets the product wrap instead of throwing.
                // Null fields count as 0.
                return ((name != null ? name.GetHashCode() : 0) * 397) ^
                       (configuration != null ? configuration.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// object.Equals handles null on either side before calling the virtual Equals, so two null
        /// operands compare equal.
        /// </summary>
        public static bool operator ==(ActivityInfo left, ActivityInfo right) => Equals(left, right);

        public static bool operator !=(ActivityInfo left, ActivityInfo right) => !Equals(left, right);

        #endregion
    }
}
