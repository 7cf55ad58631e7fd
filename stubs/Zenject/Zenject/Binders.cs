// Stand-in for Zenject's fluent binders (Bind<T>().To<U>().FromX().AsSingle().WhenInjectedInto<V>()...), written for
// this project from its callers. Every binder of one statement edits the same BindInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;

namespace Zenject
{
    public partial class NonLazyBinder
    {
        protected readonly DiContainer BindContainer;
        public BindInfo BindInfo { get; }

        public NonLazyBinder(DiContainer container, BindInfo bindInfo)
        {
            BindContainer = container;
            BindInfo = bindInfo;
        }

        public IfNotBoundBinder NonLazy()
        {
            BindInfo.NonLazy = true;
            return new IfNotBoundBinder(BindContainer, BindInfo);
        }

        public IfNotBoundBinder Lazy()
        {
            BindInfo.NonLazy = false;
            return new IfNotBoundBinder(BindContainer, BindInfo);
        }
    }

    public partial class IfNotBoundBinder
    {
        public BindInfo BindInfo { get; }
        public IfNotBoundBinder(DiContainer container, BindInfo bindInfo) { BindInfo = bindInfo; }

        public IfNotBoundBinder IfNotBound()
        {
            BindInfo.OnlyBindIfNotBound = true;
            return this;
        }
    }

    public partial class CopyNonLazyBinder : NonLazyBinder
    {
        public CopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public NonLazyBinder CopyIntoAllSubContainers() => Inherit(BindingInheritanceMethods.CopyIntoAll);
        public NonLazyBinder CopyIntoDirectSubContainers() => Inherit(BindingInheritanceMethods.CopyDirectOnly);
        public NonLazyBinder MoveIntoAllSubContainers() => Inherit(BindingInheritanceMethods.MoveIntoAll);
        public NonLazyBinder MoveIntoDirectSubContainers() => Inherit(BindingInheritanceMethods.MoveDirectOnly);

        NonLazyBinder Inherit(BindingInheritanceMethods method)
        {
            BindInfo.Inheritance = method;
            return this;
        }

        public CopyNonLazyBinder IfNotBound()
        {
            BindInfo.OnlyBindIfNotBound = true;
            return this;
        }
    }

    public partial class ConditionCopyNonLazyBinder : CopyNonLazyBinder
    {
        public ConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public CopyNonLazyBinder When(BindingCondition condition)
        {
            BindInfo.Condition = condition;
            return this;
        }

        public CopyNonLazyBinder WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));

        public CopyNonLazyBinder WhenInjectedInto(params Type[] targets) =>
            When(ctx => ctx.ObjectType != null && targets.Any(t => t.IsAssignableFrom(ctx.ObjectType)));

        public CopyNonLazyBinder WhenInjectedIntoInstance(object instance) =>
            When(ctx => ReferenceEquals(ctx.ObjectInstance, instance));

        public CopyNonLazyBinder WhenNotInjectedInto<T>() => WhenNotInjectedInto(typeof(T));

        public CopyNonLazyBinder WhenNotInjectedInto(params Type[] targets) =>
            When(ctx => ctx.ObjectType == null || !targets.Any(t => t.IsAssignableFrom(ctx.ObjectType)));
    }

    public partial class InstantiateCallbackConditionCopyNonLazyBinder : ConditionCopyNonLazyBinder
    {
        public InstantiateCallbackConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public InstantiateCallbackConditionCopyNonLazyBinder OnInstantiated(Action<InjectContext, object> callback)
        {
            BindInfo.OnInstantiated += callback;
            return this;
        }

        public InstantiateCallbackConditionCopyNonLazyBinder OnInstantiated<T>(Action<InjectContext, T> callback)
        {
            BindInfo.OnInstantiated += (ctx, obj) => callback(ctx, (T)obj);
            return this;
        }
    }

    public partial class ArgConditionCopyNonLazyBinder : InstantiateCallbackConditionCopyNonLazyBinder
    {
        public ArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public InstantiateCallbackConditionCopyNonLazyBinder WithArguments(params object[] args)
        {
            BindInfo.Arguments.AddRange(DiContainer.ToArgs(args));
            return this;
        }

        public InstantiateCallbackConditionCopyNonLazyBinder WithArgumentsExplicit(IEnumerable<TypeValuePair> args)
        {
            BindInfo.Arguments.AddRange(args);
            return this;
        }
    }

    public partial class ConcreteIdArgConditionCopyNonLazyBinder : ArgConditionCopyNonLazyBinder
    {
        public ConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ArgConditionCopyNonLazyBinder WithConcreteId(object id)
        {
            BindInfo.ConcreteIdentifier = id;
            return this;
        }
    }

    public partial class ScopeConcreteIdArgConditionCopyNonLazyBinder : ConcreteIdArgConditionCopyNonLazyBinder
    {
        public ScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ConcreteIdArgConditionCopyNonLazyBinder AsSingle() => Scope(ScopeTypes.Singleton);
        public ConcreteIdArgConditionCopyNonLazyBinder AsCached() => Scope(ScopeTypes.Cached);
        public ConcreteIdArgConditionCopyNonLazyBinder AsTransient() => Scope(ScopeTypes.Transient);

        ConcreteIdArgConditionCopyNonLazyBinder Scope(ScopeTypes scope)
        {
            BindInfo.Scope = scope;
            return this;
        }
    }

    public partial class IdScopeConcreteIdArgConditionCopyNonLazyBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public IdScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }
    }

    /// <summary>Scope binder for bindings that create GameObjects: the new object's name and parent.</summary>
    public partial class NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder WithGameObjectName(string name)
        {
            BindInfo.GameObjectName = name;
            return this;
        }

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder UnderTransform(UnityEngine.Transform parent)
        {
            BindInfo.ParentGetter = ctx => parent;
            return this;
        }

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder UnderTransform(Func<InjectContext, UnityEngine.Transform> parentGetter)
        {
            BindInfo.ParentGetter = parentGetter;
            return this;
        }

        /// <summary>
        /// Zenject's UnderTransformGroup places new objects under an existing transform with that
        /// name and creates one only when there is none. This stub makes a new group GameObject
        /// under DefaultParent each time the parent getter runs, which is once for each object it
        /// places.
        /// </summary>
        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder UnderTransformGroup(string groupName)
        {
            BindInfo.ParentGetter = ctx =>
            {
                var group = new UnityEngine.GameObject(groupName).transform;
                group.SetParent(ctx.Container.DefaultParent, false);
                return group;
            };
            return this;
        }
    }

    /// <summary>The From... methods: how the instance is made.</summary>
    public partial class FromBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public FromBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        protected ScopeConcreteIdArgConditionCopyNonLazyBinder From(Func<DiContainer, Type, InjectContext, object> creator, object key = null)
        {
            BindInfo.Creator = creator;
            BindInfo.CreatorKey = key;
            return this;
        }

        NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromGameObject(Func<DiContainer, Type, InjectContext, object> creator, object key)
        {
            From(creator, key);
            return new NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder(BindContainer, BindInfo);
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNew() => From(null);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(object instance)
        {
            DiContainer.SetInstance(BindInfo, instance);
            if (instance != null && BindInfo.ToTypes != null) BindInfo.ToTypes = c => new[] { instance.GetType() };
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolve() => FromResolve(null);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolve(object subIdentifier) =>
            From((c, t, ctx) => c.Resolve(new InjectContext(c, t, subIdentifier) { ObjectType = ctx.ObjectType, ParentContext = ctx }));

        /// <summary>
        /// In Zenject, FromResolveAll gives every instance bound to the contract. Here it does the
        /// same as FromResolve and resolves a single instance.
        /// </summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolveAll() => FromResolve();

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethodUntyped(Func<InjectContext, object> method) =>
            From((c, t, ctx) => method(ctx), method);

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab) =>
            FromGameObject((c, t, ctx) => c.InstantiatePrefabForComponentExplicit(t, prefab, BindInfo, ctx), prefab);

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefabResource(string resourcePath) =>
            FromGameObject((c, t, ctx) => c.InstantiatePrefabForComponentExplicit(t, DiContainer.LoadPrefab(resourcePath), BindInfo, ctx), resourcePath);

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnNewGameObject() =>
            FromGameObject((c, t, ctx) => c.NewComponentOnNewGameObject(t, BindInfo, ctx), typeof(UnityEngine.GameObject));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnNewPrefab(UnityEngine.Object prefab) =>
            FromGameObject((c, t, ctx) => c.NewComponentOnNewPrefab(t, prefab, BindInfo, ctx), prefab);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOn(UnityEngine.GameObject gameObject) =>
            From((c, t, ctx) => c.InstantiateComponent(t, gameObject, BindInfo.Arguments), gameObject);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnRoot() =>
            From((c, t, ctx) => c.InstantiateComponent(t, c.ContextGameObject(), BindInfo.Arguments));

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentOn(UnityEngine.GameObject gameObject) =>
            From((c, t, ctx) => gameObject.GetComponent(t), gameObject);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentOnRoot() =>
            From((c, t, ctx) => c.ContextGameObject().GetComponent(t));

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInHierarchy(bool includeInactive = true) =>
            From((c, t, ctx) => c.ComponentsInHierarchy(t, includeInactive).FirstOrDefault());

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentsInHierarchy(bool includeInactive = true)
        {
            // Each concrete type found in the hierarchy becomes one binding of the contract.
            var contract = BindInfo.ContractTypes[0];
            // Zenject binds every matching component in the hierarchy. This stub makes one binding
            // for each distinct concrete type, and each binding takes the first component of
            // exactly that type. A second component of the same type is therefore never bound.
            BindInfo.ToTypes = c => c.ComponentsInHierarchy(contract, includeInactive).Select(x => x.GetType()).Distinct().ToList();
            return From((c, t, ctx) => c.ComponentsInHierarchy(t, includeInactive).FirstOrDefault(x => x.GetType() == t));
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromScriptableObjectResource(string resourcePath) =>
            From((c, t, ctx) => UnityEngine.Resources.Load(resourcePath, t), resourcePath);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewScriptableObjectResource(string resourcePath) =>
            From((c, t, ctx) => c.InstantiateScriptableObjectResource(t, resourcePath, BindInfo.Arguments), resourcePath);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResource(string resourcePath) =>
            From((c, t, ctx) => UnityEngine.Resources.Load(resourcePath, t), resourcePath);

        public SubContainerBinder FromSubContainerResolve(object subIdentifier = null) =>
            new SubContainerBinder(BindContainer, BindInfo, subIdentifier);
    }

    public partial class FromBinderGeneric<TContract> : FromBinder
    {
        public FromBinderGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance) => base.FromInstance(instance);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<TContract> method) =>
            From((c, t, ctx) => method(), method);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<InjectContext, TContract> method) =>
            From((c, t, ctx) => method(ctx), method);

        /// <summary>
        /// Zenject adds each item the method returns as a separate instance. This stub keeps only
        /// the first item, or null when the method returns an empty sequence.
        /// </summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethodMultiple(Func<InjectContext, IEnumerable<TContract>> method) =>
            From((c, t, ctx) => method(ctx).FirstOrDefault(), method);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolveGetter<TObj>(Func<TObj, TContract> getter) =>
            FromResolveGetter(null, getter);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolveGetter<TObj>(object identifier, Func<TObj, TContract> getter) =>
            From((c, t, ctx) => getter((TObj)c.Resolve(new InjectContext(c, typeof(TObj), identifier) { ParentContext = ctx })), getter);
    }

    public partial class FromBinderNonGeneric : FromBinder
    {
        public FromBinderNonGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod<TConcrete>(Func<InjectContext, TConcrete> method) =>
            From((c, t, ctx) => method(ctx), method);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolveGetter<TObj, TContract>(Func<TObj, TContract> getter) =>
            From((c, t, ctx) => getter((TObj)c.Resolve(new InjectContext(c, typeof(TObj)) { ParentContext = ctx })), getter);
    }

    public partial class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        public ConcreteBinderGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public FromBinderGeneric<TContract> ToSelf()
        {
            BindInfo.ToTypes = null;
            return this;
        }

        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            BindInfo.ToTypes = c => new[] { typeof(TConcrete) };
            return new FromBinderGeneric<TConcrete>(BindContainer, BindInfo);
        }

        public FromBinderNonGeneric To(params Type[] concreteTypes) => To((IEnumerable<Type>)concreteTypes);

        public FromBinderNonGeneric To(IEnumerable<Type> concreteTypes)
        {
            var types = concreteTypes.ToList();
            BindInfo.ToTypes = c => types;
            return new FromBinderNonGeneric(BindContainer, BindInfo);
        }

        public FromBinderNonGeneric To(Action<ConventionSelectTypesBinder> generator)
        {
            var convention = new ConventionSelectTypesBinder();
            generator(convention);
            var contracts = BindInfo.ContractTypes;
            BindInfo.ToTypes = c => convention.ResolveTypes().Where(t => contracts.All(x => x.IsAssignableFrom(t))).ToList();
            return new FromBinderNonGeneric(BindContainer, BindInfo);
        }
    }

    public partial class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
        public ConcreteIdBinderGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ConcreteBinderGeneric<TContract> WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }
    }

    public partial class ConcreteBinderNonGeneric : FromBinderNonGeneric
    {
        public ConcreteBinderNonGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public FromBinderNonGeneric ToSelf()
        {
            BindInfo.ToTypes = null;
            return this;
        }

        public FromBinderNonGeneric To<TConcrete>() => To(typeof(TConcrete));
        public FromBinderNonGeneric To(params Type[] concreteTypes) => To((IEnumerable<Type>)concreteTypes);

        public FromBinderNonGeneric To(IEnumerable<Type> concreteTypes)
        {
            var types = concreteTypes.ToList();
            BindInfo.ToTypes = c => types;
            return this;
        }

        public FromBinderNonGeneric To(Action<ConventionSelectTypesBinder> generator)
        {
            var convention = new ConventionSelectTypesBinder();
            generator(convention);
            var contracts = BindInfo.ContractTypes;
            BindInfo.ToTypes = c => convention.ResolveTypes().Where(t => contracts.All(x => x.IsAssignableFrom(t))).ToList();
            return this;
        }
    }

    public partial class ConcreteIdBinderNonGeneric : ConcreteBinderNonGeneric
    {
        public ConcreteIdBinderNonGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo) { }

        public ConcreteBinderNonGeneric WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }
    }

    /// <summary>Convention binding: picks concrete types out of the loaded assemblies.</summary>
    public partial class ConventionSelectTypesBinder
    {
        Func<Type, bool> kind = t => true;
        readonly List<Func<Type, bool>> filters = new List<Func<Type, bool>>();

        public ConventionFilterTypesBinder AllTypes() => Select(t => true);
        public ConventionFilterTypesBinder AllClasses() => Select(t => t.IsClass);
        public ConventionFilterTypesBinder AllNonAbstractClasses() => Select(t => t.IsClass && !t.IsAbstract);
        public ConventionFilterTypesBinder AllAbstractClasses() => Select(t => t.IsClass && t.IsAbstract);
        public ConventionFilterTypesBinder AllInterfaces() => Select(t => t.IsInterface);

        ConventionFilterTypesBinder Select(Func<Type, bool> predicate)
        {
            kind = predicate;
            return new ConventionFilterTypesBinder(filters);
        }

        internal IEnumerable<Type> ResolveTypes() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => !t.ContainsGenericParameters && kind(t) && filters.All(f => f(t)));
    }

    public partial class ConventionFilterTypesBinder
    {
        readonly List<Func<Type, bool>> filters;
        internal ConventionFilterTypesBinder(List<Func<Type, bool>> filters) { this.filters = filters; }

        public ConventionFilterTypesBinder Where(Func<Type, bool> predicate)
        {
            filters.Add(predicate);
            return this;
        }

        public ConventionFilterTypesBinder DerivingFrom<T>() => Where(t => t != typeof(T) && typeof(T).IsAssignableFrom(t));
        public ConventionFilterTypesBinder DerivingFromOrEqual<T>() => Where(t => typeof(T).IsAssignableFrom(t));
        public ConventionFilterTypesBinder InNamespace(string ns) =>
            Where(t => t.Namespace != null && (t.Namespace == ns || t.Namespace.StartsWith(ns + ".")));
        public ConventionFilterTypesBinder WithAttribute<T>() where T : Attribute => Where(t => t.IsDefined(typeof(T), true));
    }
}
