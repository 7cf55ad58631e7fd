// Stand-in for Zenject's DiContainer, written for this project from its callers: bindings, resolution through parent
// containers, member/constructor injection, sub containers, the inject queue and non-lazy roots.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ModestTree;
using Zenject.Internal;

namespace Zenject
{
    public partial class DiContainer : IInstantiator
    {
        class ProviderInfo
        {
            public Type ConcreteType;
            public Func<InjectContext, object> Get;
            public BindingCondition Condition;
            public bool NonLazy;
        }

        class CachedProvider
        {
            readonly Func<InjectContext, object> create;
            readonly Type type;
            bool hasValue, creating;
            object value;

            public CachedProvider(Type type, Func<InjectContext, object> create)
            {
                this.type = type;
                this.create = create;
            }

            [ThreadStatic] static Stack<CachedProvider> s_Creating;

            public object Get(InjectContext ctx)
            {
                if (hasValue) return value;
                if (creating)
                    throw new ZenjectException($"Circular dependency found while creating '{type?.PrettyName()}' ({ctx})");
                creating = true;
                (s_Creating ??= new Stack<CachedProvider>()).Push(this);
                try { value = create(ctx); hasValue = true; }
                catch { value = null; hasValue = false; throw; }
                finally { creating = false; s_Creating.Pop(); }
                return value;
            }

            /// <summary>A single instance is shared as soon as it is constructed, so cycles through injected fields resolve.</summary>
            internal static void Constructed(Type type, object instance)
            {
                if (s_Creating != null && s_Creating.Count > 0 && s_Creating.Peek() is var top && top.type == type && !top.hasValue)
                {
                    top.value = instance;
                    top.hasValue = true;
                }
            }
        }

        readonly DiContainer[] parents;
        readonly Dictionary<(Type, object), List<ProviderInfo>> providers = new Dictionary<(Type, object), List<ProviderInfo>>();
        readonly List<BindInfo> pending = new List<BindInfo>();
        readonly List<BindInfo> childBindings = new List<BindInfo>();
        readonly Dictionary<(Type, object, object), CachedProvider> singletons = new Dictionary<(Type, object, object), CachedProvider>();
        readonly List<object> injectQueue = new List<object>();
        readonly HashSet<object> queued = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly List<ProviderInfo> nonLazy = new List<ProviderInfo>();
        internal readonly Dictionary<(Type, Type), int> ExecutionOrders = new Dictionary<(Type, Type), int>();

        public UnityEngine.Transform DefaultParent { get; set; }
        /// <summary>
        /// IsValidating is fixed at false in this stub, unlike Zenject, where it is true while the
        /// container runs in validation mode.
        /// </summary>
        public bool IsValidating => false;
        public bool IsInstalling { get; set; }

        public DiContainer() : this((IEnumerable<DiContainer>)null) { }

        public DiContainer(DiContainer parent) : this(parent == null ? null : new[] { parent }) { }

        public DiContainer(IEnumerable<DiContainer> parentContainers)
        {
            parents = parentContainers?.Where(p => p != null).Distinct().ToArray() ?? new DiContainer[0];
            Bind(typeof(DiContainer), typeof(IInstantiator)).FromInstance(this);
            // Bindings marked CopyInto/MoveInto in any ancestor are installed again here, with providers of our own.
            foreach (var parent in parents)
            {
                parent.FlushBindings();
                foreach (var info in parent.childBindings)
                {
                    var copy = info.Clone();
                    if (info.Inheritance == BindingInheritanceMethods.CopyDirectOnly || info.Inheritance == BindingInheritanceMethods.MoveDirectOnly)
                        copy.Inheritance = BindingInheritanceMethods.None;
                    else copy.Inheritance = BindingInheritanceMethods.CopyIntoAll;
                    pending.Add(copy);
                }
            }
            FlushBindings();
        }

        public DiContainer[] ParentContainers => parents;

        /// <summary>Every container above this one, nearest first.</summary>
        public DiContainer[] AncestorContainers => Levels().Skip(1).SelectMany(l => l).ToArray();

        public DiContainer CreateSubContainer() => new DiContainer(this);

        public IEnumerable<object> AllContracts
        {
            get { FlushBindings(); return providers.Keys.Select(k => (object)k.Item1); }
        }

        // --- Bindings ---------------------------------------------------------------------------------------------

        internal BindInfo StartBinding(IEnumerable<Type> contracts)
        {
            FlushBindings();
            var info = new BindInfo();
            info.ContractTypes.AddRange(contracts);
            pending.Add(info);
            return info;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() =>
            new ConcreteIdBinderGeneric<TContract>(this, StartBinding(new[] { typeof(TContract) }));

        public ConcreteIdBinderNonGeneric Bind<T1, T2>() => Bind(typeof(T1), typeof(T2));
        public ConcreteIdBinderNonGeneric Bind<T1, T2, T3>() => Bind(typeof(T1), typeof(T2), typeof(T3));
        public ConcreteIdBinderNonGeneric Bind<T1, T2, T3, T4>() => Bind(typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        public ConcreteIdBinderNonGeneric Bind(params Type[] contractTypes) => Bind((IEnumerable<Type>)contractTypes);
        public ConcreteIdBinderNonGeneric Bind(IEnumerable<Type> contractTypes) =>
            new ConcreteIdBinderNonGeneric(this, StartBinding(contractTypes));

        public ConcreteIdBinderGeneric<TContract> Rebind<TContract>()
        {
            Unbind<TContract>();
            return Bind<TContract>();
        }

        public ConcreteIdBinderGeneric<TContract> Rebind<TContract>(object identifier)
        {
            Unbind<TContract>(identifier);
            return Bind<TContract>();
        }

        public FromBinderNonGeneric BindInterfacesTo<T>() => BindInterfacesTo(typeof(T));

        public FromBinderNonGeneric BindInterfacesTo(Type type)
        {
            var info = StartBinding(type.GetInterfaces());
            info.ToTypes = c => new[] { type };
            return new FromBinderNonGeneric(this, info);
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));

        public FromBinderNonGeneric BindInterfacesAndSelfTo(Type type)
        {
            var info = StartBinding(type.GetInterfaces().Concat(new[] { type }));
            info.ToTypes = c => new[] { type };
            return new FromBinderNonGeneric(this, info);
        }

        public IdScopeConcreteIdArgConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            var info = StartBinding(new[] { typeof(TContract) });
            SetInstance(info, instance);
            return new IdScopeConcreteIdArgConditionCopyNonLazyBinder(this, info);
        }

        public void BindInstances(params object[] instances)
        {
            foreach (var instance in instances)
            {
                Assert.That(instance != null, "Found null instance given to BindInstances");
                SetInstance(StartBinding(new[] { instance.GetType() }), instance);
            }
        }

        internal static void SetInstance(BindInfo info, object instance)
        {
            info.ToTypes = c => new[] { instance == null ? info.ContractTypes[0] : instance.GetType() };
            info.Creator = (c, t, ctx) => instance;
            info.CreatorKey = new object();
        }

        public bool Unbind<TContract>() => Unbind(typeof(TContract), null);
        public bool Unbind<TContract>(object identifier) => Unbind(typeof(TContract), identifier);
        public bool Unbind(Type contractType) => Unbind(contractType, null);

        public bool Unbind(Type contractType, object identifier)
        {
            FlushBindings();
            return providers.Remove((contractType, identifier));
        }

        public void UnbindAll()
        {
            FlushBindings();
            providers.Clear();
        }

        public bool HasBinding<TContract>() => HasBinding(typeof(TContract), null);
        public bool HasBinding<TContract>(object identifier) => HasBinding(typeof(TContract), identifier);
        public bool HasBinding(Type contractType) => HasBinding(contractType, null);
        public bool HasBinding(Type contractType, object identifier) =>
            HasBinding(new InjectContext(this, contractType, identifier));

        public bool HasBinding(InjectContext context)
        {
            FlushBindings();
            return Levels(context.SourceType).SelectMany(l => l).Any(c => c.LocalMatches(context).Any());
        }

        public bool HasBindingId(Type contractType, object identifier, InjectSources sourceType = InjectSources.Any) =>
            HasBinding(new InjectContext(this, contractType, identifier) { SourceType = sourceType });

        /// <summary>Turns the pending Bind statements into providers (called before anything reads the bindings).</summary>
        public void FlushBindings()
        {
            while (pending.Count > 0)
            {
                var info = pending[0];
                pending.RemoveAt(0);
                FinalizeBinding(info);
            }
        }

        void FinalizeBinding(BindInfo info)
        {
            if (info.OnlyBindIfNotBound && info.ContractTypes.Any(t => providers.ContainsKey((t, info.Identifier)))) return;
            if (info.Inheritance != BindingInheritanceMethods.None)
            {
                childBindings.Add(info);
                if (info.Inheritance == BindingInheritanceMethods.MoveIntoAll || info.Inheritance == BindingInheritanceMethods.MoveDirectOnly)
                    return;
            }

            var concretes = info.ToTypes?.Invoke(this)?.ToList();
            if (concretes == null)
            {
                foreach (var contract in info.ContractTypes)
                    Register(contract, info, MakeProvider(info, contract));
                return;
            }
            foreach (var concrete in concretes)
            {
                var provider = MakeProvider(info, concrete);
                foreach (var contract in info.ContractTypes)
                {
                    if (concrete != null && !contract.IsAssignableFrom(concrete) && !contract.IsGenericTypeDefinition)
                        throw new ZenjectException($"Invalid type given during bind command: '{concrete.PrettyName()}' does not derive from '{contract.PrettyName()}'");
                    Register(contract, info, provider);
                }
            }
        }

        void Register(Type contract, BindInfo info, ProviderInfo provider)
        {
            var key = (contract, info.Identifier);
            if (!providers.TryGetValue(key, out var list)) providers[key] = list = new List<ProviderInfo>();
            var entry = new ProviderInfo { ConcreteType = provider.ConcreteType, Get = provider.Get, Condition = info.Condition, NonLazy = info.NonLazy };
            list.Add(entry);
            if (info.NonLazy) nonLazy.Add(entry);
        }

        ProviderInfo MakeProvider(BindInfo info, Type concrete)
        {
            var creator = info.Creator ?? ((c, t, ctx) => c.InstantiateExplicit(t, info.Arguments, ctx));
            Func<InjectContext, object> create = ctx =>
            {
                var obj = creator(this, concrete, ctx);
                if (obj != null) info.OnInstantiated?.Invoke(ctx, obj);
                return obj;
            };
            switch (info.Scope)
            {
                case ScopeTypes.Cached:
                    create = new CachedProvider(concrete, create).Get;
                    break;
                case ScopeTypes.Singleton:
                    // AsSingle bindings of one concrete type made the same way share one instance in this container.
                    var key = (concrete, info.ConcreteIdentifier, info.CreatorKey);
                    if (!singletons.TryGetValue(key, out var single)) singletons[key] = single = new CachedProvider(concrete, create);
                    create = single.Get;
                    break;
            }
            return new ProviderInfo { ConcreteType = concrete, Get = create };
        }

        // --- Resolution -------------------------------------------------------------------------------------------

        /// <summary>This container, then its parents, then theirs..., for the given source.</summary>
        List<List<DiContainer>> Levels(InjectSources source = InjectSources.Any)
        {
            var levels = new List<List<DiContainer>>();
            var seen = new HashSet<DiContainer> { this };
            var current = new List<DiContainer> { this };
            while (current.Count > 0)
            {
                levels.Add(current);
                current = current.SelectMany(c => c.parents).Where(seen.Add).ToList();
            }
            switch (source)
            {
                case InjectSources.Local: return levels.Take(1).ToList();
                case InjectSources.Parent: return levels.Skip(1).Take(1).ToList();
                case InjectSources.AnyParent: return levels.Skip(1).ToList();
                default: return levels;
            }
        }

        IEnumerable<ProviderInfo> LocalMatches(InjectContext ctx)
        {
            FlushBindings();
            if (!providers.TryGetValue((ctx.MemberType, ctx.Identifier), out var list)) return Enumerable.Empty<ProviderInfo>();
            return list.Where(p => p.Condition == null || p.Condition(ctx)).ToList();
        }

        object GetInstance(ProviderInfo provider, InjectContext ctx)
        {
            var obj = provider.Get(ctx);
            if (obj != null && queued.Remove(obj))
            {
                injectQueue.Remove(obj);
                Inject(obj);
            }
            return obj;
        }

        bool TryResolve(InjectContext ctx, out object result)
        {
            FlushBindings();
            foreach (var level in Levels(ctx.SourceType))
            {
                var matches = level.SelectMany(c => c.LocalMatches(ctx).Select(p => (c, p))).ToList();
                if (matches.Count == 0) continue;
                if (matches.Count > 1)
                {
                    // Conditional bindings win over plain ones when both match.
                    var conditional = matches.Where(m => m.p.Condition != null).ToList();
                    if (conditional.Count != 1)
                        throw new ZenjectException($"Found multiple matches when only one was expected for type '{ctx.MemberType.PrettyName()}'{Describe(ctx)}");
                    matches = conditional;
                }
                result = matches[0].c.GetInstance(matches[0].p, ctx);
                return true;
            }

            var type = ctx.MemberType;
            var element = CollectionElementType(type);
            if (element != null)
            {
                var all = ResolveAllInternal(CopyContext(ctx, element));
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, all.Count);
                    for (var i = 0; i < all.Count; i++) array.SetValue(all[i], i);
                    result = array;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (var item in all) list.Add(item);
                    result = list;
                }
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
            {
                result = Activator.CreateInstance(type, this, CopyContext(ctx, type.GetGenericArguments()[0]));
                return true;
            }
            result = null;
            return false;
        }

        static InjectContext CopyContext(InjectContext ctx, Type memberType) => new InjectContext(ctx.Container, memberType, ctx.Identifier, ctx.Optional)
        {
            SourceType = ctx.SourceType, ObjectType = ctx.ObjectType, ObjectInstance = ctx.ObjectInstance,
            ParentContext = ctx.ParentContext, MemberName = ctx.MemberName,
        };

        static Type CollectionElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!type.IsGenericType) return null;
            var def = type.GetGenericTypeDefinition();
            if (def == typeof(List<>) || def == typeof(IEnumerable<>) || def == typeof(IList<>) ||
                def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>) || def == typeof(ICollection<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        List<object> ResolveAllInternal(InjectContext ctx)
        {
            FlushBindings();
            var result = new List<object>();
            foreach (var container in Levels(ctx.SourceType).SelectMany(l => l))
                foreach (var provider in container.LocalMatches(ctx))
                    result.Add(container.GetInstance(provider, ctx));
            return result;
        }

        static string Describe(InjectContext ctx) =>
            (ctx.Identifier != null ? $" with ID '{ctx.Identifier}'" : "") +
            (ctx.ObjectType != null ? $" while building object with type '{ctx.ObjectType.PrettyName()}'" : "");

        public object Resolve(InjectContext context)
        {
            if (TryResolve(context, out var result)) return result;
            if (context.Optional) return context.HasFallBack ? context.FallBackValue : null;
            throw new ZenjectException($"Unable to resolve '{context.MemberType.PrettyName()}'{Describe(context)}.");
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));
        public object Resolve(Type contractType) => Resolve(new InjectContext(this, contractType));
        public TContract ResolveId<TContract>(object identifier) => (TContract)ResolveId(typeof(TContract), identifier);
        public object ResolveId(Type contractType, object identifier) => Resolve(new InjectContext(this, contractType, identifier));

        public TContract TryResolve<TContract>() where TContract : class => (TContract)TryResolve(typeof(TContract));
        public object TryResolve(Type contractType) => TryResolveId(contractType, null);
        public TContract TryResolveId<TContract>(object identifier) where TContract : class =>
            (TContract)TryResolveId(typeof(TContract), identifier);
        public object TryResolveId(Type contractType, object identifier) =>
            TryResolve(new InjectContext(this, contractType, identifier), out var result) ? result : null;

        public List<TContract> ResolveAll<TContract>() => ResolveAll(typeof(TContract)).Cast<TContract>().ToList();
        public IList ResolveAll(Type contractType) => ResolveAllInternal(new InjectContext(this, contractType));
        public List<TContract> ResolveIdAll<TContract>(object identifier) =>
            ResolveAllInternal(new InjectContext(this, typeof(TContract), identifier)).Cast<TContract>().ToList();

        public Type ResolveType<T>() => ResolveType(typeof(T));

        public Type ResolveType(Type type)
        {
            var ctx = new InjectContext(this, type);
            foreach (var level in Levels())
            {
                var match = level.SelectMany(c => c.LocalMatches(ctx)).FirstOrDefault();
                if (match != null) return match.ConcreteType;
            }
            throw new ZenjectException($"Unable to resolve '{type.PrettyName()}'.");
        }

        // --- Injection --------------------------------------------------------------------------------------------

        static bool TryPopArgument(List<TypeValuePair> args, Type type, out object value)
        {
            for (var i = 0; args != null && i < args.Count; i++)
            {
                if (type.IsAssignableFrom(args[i].Type) || (args[i].Value != null && type.IsInstanceOfType(args[i].Value)))
                {
                    value = args[i].Value;
                    args.RemoveAt(i);
                    return true;
                }
            }
            value = null;
            return false;
        }

        bool TryResolveInjectable(InjectableInfo injectable, Type objectType, object instance, List<TypeValuePair> args,
            InjectContext parentContext, out object value)
        {
            if (TryPopArgument(args, injectable.MemberType, out value)) return true;
            var ctx = new InjectContext(this, injectable.MemberType, injectable.Identifier, injectable.Optional)
            {
                SourceType = injectable.Source, ObjectType = objectType, ObjectInstance = instance,
                ParentContext = parentContext, MemberName = injectable.Name,
            };
            if (TryResolve(ctx, out value)) return true;
            if (injectable.HasDefault)
            {
                value = injectable.Default;
                return true;
            }
            if (injectable.Optional) return false;
            throw new ZenjectException($"Unable to resolve '{injectable.MemberType.PrettyName()}'{Describe(ctx)}.");
        }

        internal static List<TypeValuePair> ToArgs(IEnumerable<object> extraArgs) =>
            extraArgs == null ? new List<TypeValuePair>()
                : extraArgs.Select(a => a as TypeValuePair ?? new TypeValuePair(a?.GetType() ?? typeof(object), a)).ToList();

        public void Inject(object injectable) => Inject(injectable, null);

        public void Inject(object injectable, IEnumerable<object> extraArgs) =>
            InjectExplicit(injectable, injectable.GetType(), ToArgs(extraArgs), null);

        public void InjectExplicit(object injectable, List<TypeValuePair> extraArgs) =>
            InjectExplicit(injectable, injectable.GetType(), extraArgs, null);

        internal void InjectExplicit(object instance, Type type, List<TypeValuePair> args, InjectContext parentContext)
        {
            FlushBindings();
            queued.Remove(instance);
            var info = TypeAnalyzer.GetInfo(type);
            foreach (var member in info.Members)
            {
                // An optional member that finds nothing keeps the value it already has.
                if (TryResolveInjectable(member, type, instance, args, parentContext, out var value) && (value != null || !member.Optional))
                    member.Setter(instance, value);
            }
            foreach (var method in info.Methods)
            {
                var values = method.Parameters.Select(p =>
                    TryResolveInjectable(p, type, instance, args, parentContext, out var v) ? v : null).ToArray();
                try { method.Method.Invoke(instance, values); }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        public T Instantiate<T>() => (T)Instantiate(typeof(T));
        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);
        public object Instantiate(Type concreteType) => Instantiate(concreteType, null);
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) =>
            InstantiateExplicit(concreteType, ToArgs(extraArgs), null);
        public T InstantiateExplicit<T>(List<TypeValuePair> extraArgs) => (T)InstantiateExplicit(typeof(T), extraArgs, null);

        internal object InstantiateExplicit(Type type, List<TypeValuePair> extraArgs, InjectContext parentContext)
        {
            if (typeof(UnityEngine.Component).IsAssignableFrom(type))
                throw new ZenjectException($"Cannot instantiate component '{type.PrettyName()}' with new; bind it with a FromComponent... or FromNewComponent... method");
            if (type.IsAbstract || type.IsInterface)
                throw new ZenjectException($"Cannot instantiate abstract type or interface '{type.PrettyName()}'");
            if (typeof(UnityEngine.ScriptableObject).IsAssignableFrom(type))
            {
                var so = UnityEngine.ScriptableObject.CreateInstance(type);
                InjectExplicit(so, type, new List<TypeValuePair>(extraArgs ?? new List<TypeValuePair>()), parentContext);
                return so;
            }
            var args = new List<TypeValuePair>(extraArgs ?? new List<TypeValuePair>());
            var info = TypeAnalyzer.GetInfo(type);
            object instance;
            if (info.Constructor == null)
            {
                if (!type.IsValueType) throw new ZenjectException($"No constructor found for type '{type.PrettyName()}'");
                instance = Activator.CreateInstance(type);
            }
            else
            {
                var values = info.ConstructorParameters.Select(p =>
                    TryResolveInjectable(p, type, null, args, parentContext, out var v) ? v : null).ToArray();
                // A failing constructor rethrows its inner exception unchanged here. Zenject wraps
                // such a failure in a ZenjectException that names the type being instantiated.
                try { instance = info.Constructor.Invoke(values); }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            CachedProvider.Constructed(type, instance);
            InjectExplicit(instance, type, args, parentContext);
            return instance;
        }

        /// <summary>Injects the object later, at ResolveRoots, or earlier when something resolves it.</summary>
        public void QueueForInject(object instance)
        {
            if (instance != null && queued.Add(instance)) injectQueue.Add(instance);
        }

        public void FlushInjectQueue()
        {
            while (injectQueue.Count > 0)
            {
                var obj = injectQueue[0];
                injectQueue.RemoveAt(0);
                if (queued.Remove(obj)) Inject(obj);
            }
        }

        /// <summary>Injects the queued objects and creates the NonLazy bindings, as a context does after installing.</summary>
        public void ResolveRoots()
        {
            FlushBindings();
            FlushInjectQueue();
            foreach (var provider in nonLazy.ToList())
                GetInstance(provider, new InjectContext(this, provider.ConcreteType ?? typeof(object)));
            FlushInjectQueue();
        }

        // --- Execution order --------------------------------------------------------------------------------------

        public void BindExecutionOrder<T>(int order) => BindExecutionOrder(typeof(T), order);

        /// <summary>
        /// This stub records the order for all four kinds whether or not the type implements them,
        /// and makes no check. Zenject asserts that the type implements one of the execution-order
        /// interfaces and sets the order only for the ones it does.
        /// </summary>
        public void BindExecutionOrder(Type type, int order)
        {
            ExecutionOrders[(typeof(IInitializable), type)] = order;
            ExecutionOrders[(typeof(ITickable), type)] = order;
            ExecutionOrders[(typeof(IDisposable), type)] = order;
            ExecutionOrders[(typeof(ILateDisposable), type)] = order;
        }

        public void BindInitializableExecutionOrder<T>(int order) => ExecutionOrders[(typeof(IInitializable), typeof(T))] = order;
        public void BindInitializableExecutionOrder(Type type, int order) => ExecutionOrders[(typeof(IInitializable), type)] = order;
        public void BindTickableExecutionOrder<T>(int order) => ExecutionOrders[(typeof(ITickable), typeof(T))] = order;
        public void BindDisposableExecutionOrder<T>(int order) => ExecutionOrders[(typeof(IDisposable), typeof(T))] = order;
        public void BindLateDisposableExecutionOrder<T>(int order) => ExecutionOrders[(typeof(ILateDisposable), typeof(T))] = order;

        /// <summary>The order bound for this object's type (or a base type) here or in an ancestor; 0 by default.</summary>
        internal int GetExecutionOrder(Type kind, object instance)
        {
            foreach (var container in Levels().SelectMany(l => l))
                for (var t = instance.GetType(); t != null; t = t.BaseType)
                    if (container.ExecutionOrders.TryGetValue((kind, t), out var order)) return order;
            return 0;
        }
    }
}
