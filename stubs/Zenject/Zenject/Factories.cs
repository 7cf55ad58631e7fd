// Stand-in for Zenject's factories (IFactory, PlaceholderFactory, Factory, BindFactory/BindIFactory, LazyInject and
// FromSubContainerResolve), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IFactory<TParam1, TValue> : IFactory { TValue Create(TParam1 param); }
    public interface IFactory<TParam1, TParam2, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }
    public interface IFactory<TParam1, TParam2, TParam3, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2, TParam3 param3); }
    public interface IFactory<TParam1, TParam2, TParam3, TParam4, TValue> : IFactory
    {
        TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4);
    }

    public interface IPlaceholderFactory : IFactory { }

    /// <summary>What a bound factory makes, and how; handed to the factory when the container creates it.</summary>
    public sealed class FactoryProvider
    {
        internal DiContainer Container;
        internal BindInfo FactoryBindInfo;
        internal Type ValueType;
        internal Func<DiContainer, Type, List<TypeValuePair>, InjectContext, object> Creator;

        internal object Create(List<TypeValuePair> args)
        {
            var ctx = new InjectContext(Container, ValueType);
            var creator = Creator ?? ((c, t, a, x) => c.InstantiateExplicit(t, a, x));
            return creator(Container, ValueType, args, ctx);
        }
    }

    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        [Inject] FactoryProvider provider;

        protected TValue CreateInternal(List<TypeValuePair> args)
        {
            if (provider == null)
                throw new ZenjectException($"Factory '{GetType().Name}' was not bound with BindFactory, so it cannot create '{typeof(TValue).Name}'");
            // Exceptions thrown while creating pass up unchanged here, whereas Zenject's
            // PlaceholderFactory wraps them in a ZenjectException that names the value type and
            // the factory.
            return (TValue)provider.Create(args);
        }
    }

    public partial class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() => CreateInternal(new List<TypeValuePair>());
    }

    public partial class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param) =>
            CreateInternal(new List<TypeValuePair> { new TypeValuePair(typeof(TParam1), param) });
    }

    public partial class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) =>
            CreateInternal(new List<TypeValuePair> { new TypeValuePair(typeof(TParam1), param1), new TypeValuePair(typeof(TParam2), param2) });
    }

    public partial class PlaceholderFactory<TParam1, TParam2, TParam3, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3) =>
            CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1), new TypeValuePair(typeof(TParam2), param2), new TypeValuePair(typeof(TParam3), param3),
            });
    }

    /// <summary>The older name of PlaceholderFactory.</summary>
    public partial class Factory<TValue> : PlaceholderFactory<TValue> { }
    public partial class Factory<TParam1, TValue> : PlaceholderFactory<TParam1, TValue> { }
    public partial class Factory<TParam1, TParam2, TValue> : PlaceholderFactory<TParam1, TParam2, TValue> { }

    /// <summary>Resolves its value on first use, so two services can depend on each other.</summary>
    public partial class LazyInject<T>
    {
        readonly DiContainer container;
        readonly InjectContext context;
        bool hasValue;
        T value;

        public LazyInject(DiContainer container, InjectContext context)
        {
            this.container = container;
            this.context = context;
        }

        public T Value
        {
            get
            {
                if (!hasValue)
                {
                    value = (T)container.Resolve(context);
                    hasValue = true;
                }
                return value;
            }
        }
    }

    public partial class DiContainer
    {
        FactoryFromBinder<TContract> BindFactoryInternal<TContract>(Type contract, Type factoryType)
        {
            var provider = new FactoryProvider { Container = this, ValueType = typeof(TContract) };
            var info = StartBinding(new[] { contract });
            info.ToTypes = c => new[] { factoryType };
            info.Scope = ScopeTypes.Cached;
            info.Creator = (c, t, ctx) =>
            {
                var p = new FactoryProvider { Container = c, FactoryBindInfo = info, ValueType = provider.ValueType, Creator = provider.Creator };
                var args = new List<TypeValuePair>(info.Arguments) { new TypeValuePair(typeof(FactoryProvider), p) };
                return c.InstantiateExplicit(t, args, ctx);
            };
            provider.FactoryBindInfo = info;
            return new FactoryFromBinder<TContract>(this, info, provider);
        }

        public FactoryFromBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract> =>
            BindFactoryInternal<TContract>(typeof(TFactory), typeof(TFactory));
        public FactoryFromBinder<TContract> BindFactory<TParam1, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TContract> =>
            BindFactoryInternal<TContract>(typeof(TFactory), typeof(TFactory));
        public FactoryFromBinder<TContract> BindFactory<TParam1, TParam2, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TContract> =>
            BindFactoryInternal<TContract>(typeof(TFactory), typeof(TFactory));
        public FactoryFromBinder<TContract> BindFactory<TParam1, TParam2, TParam3, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TContract> =>
            BindFactoryInternal<TContract>(typeof(TFactory), typeof(TFactory));

        public FactoryFromBinder<TContract> BindIFactory<TContract>() =>
            BindFactoryInternal<TContract>(typeof(IFactory<TContract>), typeof(PlaceholderFactory<TContract>));
        public FactoryFromBinder<TContract> BindIFactory<TParam1, TContract>() =>
            BindFactoryInternal<TContract>(typeof(IFactory<TParam1, TContract>), typeof(PlaceholderFactory<TParam1, TContract>));
        public FactoryFromBinder<TContract> BindIFactory<TParam1, TParam2, TContract>() =>
            BindFactoryInternal<TContract>(typeof(IFactory<TParam1, TParam2, TContract>), typeof(PlaceholderFactory<TParam1, TParam2, TContract>));
    }

    /// <summary>How a bound factory makes its values: To a concrete type, and From new, a prefab, a method, a sub container...</summary>
    public partial class FactoryFromBinder<TContract> : NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        readonly FactoryProvider provider;

        public FactoryFromBinder(DiContainer container, BindInfo bindInfo, FactoryProvider provider) : base(container, bindInfo)
        {
            this.provider = provider;
        }

        public FactoryFromBinder<TContract> WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }

        public FactoryFromBinder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            provider.ValueType = typeof(TConcrete);
            return this;
        }

        NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder Set(Func<DiContainer, Type, List<TypeValuePair>, InjectContext, object> creator)
        {
            provider.Creator = creator;
            return this;
        }

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromNew() => Set(null);

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<DiContainer, TContract> method) =>
            Set((c, t, args, ctx) => method(c));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromMethodWithArgs(Func<DiContainer, object[], TContract> method) =>
            Set((c, t, args, ctx) => method(c, args.Select(a => a.Value).ToArray()));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromResolve(object subIdentifier = null) =>
            Set((c, t, args, ctx) => c.Resolve(new InjectContext(c, t, subIdentifier)));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance) =>
            Set((c, t, args, ctx) => instance);

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab) =>
            Set((c, t, args, ctx) => c.InstantiatePrefabForComponentExplicit(t, prefab, BindInfo, ctx, args));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefabResource(string resourcePath) =>
            Set((c, t, args, ctx) => c.InstantiatePrefabForComponentExplicit(t, DiContainer.LoadPrefab(resourcePath), BindInfo, ctx, args));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnNewGameObject() =>
            Set((c, t, args, ctx) => c.NewComponentOnNewGameObject(t, BindInfo, ctx, args));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOn(UnityEngine.GameObject gameObject) =>
            Set((c, t, args, ctx) => c.InstantiateComponent(t, gameObject, args));

        public SubContainerBinder FromSubContainerResolve(object subIdentifier = null) =>
            new SubContainerBinder(BindContainer, BindInfo, subIdentifier, creator => provider.Creator = creator);
    }

    /// <summary>FromSubContainerResolve: the value is resolved from a new sub container installed for it.</summary>
    public partial class SubContainerBinder
    {
        readonly DiContainer container;
        readonly BindInfo bindInfo;
        readonly object subIdentifier;
        readonly Action<Func<DiContainer, Type, List<TypeValuePair>, InjectContext, object>> setCreator;

        public SubContainerBinder(DiContainer container, BindInfo bindInfo, object subIdentifier,
            Action<Func<DiContainer, Type, List<TypeValuePair>, InjectContext, object>> setCreator = null)
        {
            this.container = container;
            this.bindInfo = bindInfo;
            this.subIdentifier = subIdentifier;
            this.setCreator = setCreator ?? (creator => bindInfo.Creator = (c, t, ctx) => creator(c, t, bindInfo.Arguments, ctx));
        }

        NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder Set(Func<DiContainer, List<TypeValuePair>, InjectContext, DiContainer> makeSubContainer)
        {
            setCreator((c, t, args, ctx) => makeSubContainer(c, args, ctx).Resolve(new InjectContext(null, t, subIdentifier)));
            return new NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder(container, bindInfo);
        }

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder ByMethod(Action<DiContainer> installMethod) =>
            Set((c, args, ctx) =>
            {
                var sub = c.CreateSubContainer();
                installMethod(sub);
                sub.ResolveRoots();
                return sub;
            });

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder ByInstaller<TInstaller>() where TInstaller : InstallerBase =>
            Set((c, args, ctx) =>
            {
                var sub = c.CreateSubContainer();
                sub.InstantiateExplicit<TInstaller>(args).InstallBindings();
                sub.ResolveRoots();
                return sub;
            });

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder ByNewPrefabInstaller<TInstaller>(UnityEngine.Object prefab) where TInstaller : InstallerBase =>
            Set((c, args, ctx) => c.NewPrefabSubContainer(prefab, bindInfo, ctx, sub => sub.InstantiateExplicit<TInstaller>(args).InstallBindings()));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder ByNewPrefabMethod(UnityEngine.Object prefab, Action<DiContainer> installMethod) =>
            Set((c, args, ctx) => c.NewPrefabSubContainer(prefab, bindInfo, ctx, installMethod));

        public NameTransformScopeConcreteIdArgConditionCopyNonLazyBinder ByNewContextPrefab(UnityEngine.Object prefab) =>
            Set((c, args, ctx) => c.NewPrefabSubContainer(prefab, bindInfo, ctx, null));
    }
}
