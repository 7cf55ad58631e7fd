// Stand-in for Zenject's injection attributes, InjectContext and exception, written for this project from its callers.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public enum InjectSources
    {
        Any,
        Local,
        Parent,
        AnyParent,
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter
                    | AttributeTargets.Property | AttributeTargets.Field)]
    public abstract class InjectAttributeBase : Attribute
    {
        public bool Optional { get; set; }
        public object Id { get; set; }
        public InjectSources Source { get; set; }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter
                    | AttributeTargets.Property | AttributeTargets.Field)]
    public partial class InjectAttribute : InjectAttributeBase
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public partial class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public partial class InjectLocalAttribute : InjectAttributeBase
    {
        public InjectLocalAttribute() { Source = InjectSources.Local; }
    }

    public partial class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>What is being resolved, for whom; handed to binding conditions and factory methods.</summary>
    public partial class InjectContext
    {
        public DiContainer Container { get; set; }
        public Type MemberType { get; set; }
        public string MemberName { get; set; }
        public object Identifier { get; set; }
        public bool Optional { get; set; }
        public InjectSources SourceType { get; set; }
        public Type ObjectType { get; set; }
        public object ObjectInstance { get; set; }
        public InjectContext ParentContext { get; set; }
        public object FallBackValue { get; set; }
        public bool HasFallBack { get; set; }

        public InjectContext() { }

        public InjectContext(DiContainer container, Type memberType, object identifier = null, bool optional = false)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
        }

        public IEnumerable<InjectContext> ParentContexts
        {
            get { for (var c = ParentContext; c != null; c = c.ParentContext) yield return c; }
        }

        public InjectContext CreateSubContext(Type memberType, object identifier = null) =>
            new InjectContext(Container, memberType, identifier) { ParentContext = this, ObjectType = ObjectType };

        public override string ToString() =>
            MemberType?.Name + (Identifier != null ? " (id '" + Identifier + "')" : "") +
            (ObjectType != null ? " while building " + ObjectType.Name : "");
    }

    /// <summary>An argument handed to an instantiation, matched to an injected member by type.</summary>
    public partial class TypeValuePair
    {
        public Type Type;
        public object Value;

        public TypeValuePair(Type type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}
