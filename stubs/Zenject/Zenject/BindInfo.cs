// Stand-in for Zenject's binding description, written for this project from its callers: what one Bind statement says,
// filled in by the fluent binders and turned into providers when the container flushes its pending bindings.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public enum ScopeTypes
    {
        Unset,
        Transient,
        Singleton,
        Cached,
    }

    public enum BindingInheritanceMethods
    {
        None,
        CopyIntoAll,
        MoveIntoAll,
        CopyDirectOnly,
        MoveDirectOnly,
    }

    public delegate bool BindingCondition(InjectContext context);

    public partial class BindInfo
    {
        public List<Type> ContractTypes = new List<Type>();
        /// <summary>Concrete types; null means each contract is its own concrete type.</summary>
        public Func<DiContainer, IEnumerable<Type>> ToTypes;
        public object Identifier;
        public object ConcreteIdentifier;
        public ScopeTypes Scope;
        public List<TypeValuePair> Arguments = new List<TypeValuePair>();
        public BindingCondition Condition;
        public bool NonLazy;
        public BindingInheritanceMethods Inheritance;
        public bool OnlyBindIfNotBound;
        public Action<InjectContext, object> OnInstantiated;
        public string GameObjectName;
        public Func<InjectContext, UnityEngine.Transform> ParentGetter;
        /// <summary>Makes the instance for a concrete type in a given container; null means FromNew.</summary>
        public Func<DiContainer, Type, InjectContext, object> Creator;
        /// <summary>What AsSingle bindings of one concrete type must share to share their instance.</summary>
        public object CreatorKey;

        public BindInfo Clone()
        {
            var copy = (BindInfo)MemberwiseClone();
            copy.ContractTypes = new List<Type>(ContractTypes);
            copy.Arguments = new List<TypeValuePair>(Arguments);
            return copy;
        }
    }
}
