using System;
using UnityEngine;

namespace TalreLin.Entities.Attributes
{
    /// <summary>
    /// Marks an EntityModel&lt;T&gt; field of an EntitySystem, filled with the live model of the T
    /// entities when the system is injected. required: a missing EntityManager is an error that
    /// throws; mayBeNull: the field may stay null without one; andUpdate: the model follows the
    /// entities as they come and go (every model does).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnjectAttribute : Attribute
    {
        public bool Required { get; }
        public bool MayBeNull { get; }
        public bool AndUpdate { get; }

        public EnjectAttribute(bool required = false, bool mayBeNull = false, bool andUpdate = false)
        {
            Required = required;
            MayBeNull = mayBeNull;
            AndUpdate = andUpdate;
        }
    }

    /// <summary>A serialized field shown read-only in the inspector (an editor aid only).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyInInspectorAttribute : PropertyAttribute
    {
    }
}
