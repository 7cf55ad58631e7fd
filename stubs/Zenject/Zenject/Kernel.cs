// Stand-in for Zenject's kernel (IInitializable, ITickable, ILateTickable, IFixedTickable, ILateDisposable, the managers
// and the MonoKernel), written for this project from its callers. A context's kernel initializes the objects bound in
// its own container, ticks them on the engine's Update/LateUpdate/FixedUpdate and disposes them when it is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface ILateTickable { void LateTick(); }
    public interface IFixedTickable { void FixedTick(); }
    public interface ILateDisposable { void LateDispose(); }

    static class Ordered
    {
        // Lower order first; equal orders keep binding order.
        public static List<T> By<T>(DiContainer container, IEnumerable<T> items) =>
            items.Select((x, i) => (x, i)).OrderBy(p => container.GetExecutionOrder(typeof(T), p.x)).ThenBy(p => p.i).Select(p => p.x).ToList();
    }

    public partial class InitializableManager
    {
        readonly List<IInitializable> initializables;
        bool initialized;

        public InitializableManager([Inject(Optional = true, Source = InjectSources.Local)] List<IInitializable> initializables, DiContainer container)
        {
            this.initializables = Ordered.By(container, initializables ?? new List<IInitializable>());
        }

        public void Add(IInitializable initializable) => initializables.Add(initializable);

        public void Initialize()
        {
            // A second call just returns here, whereas Zenject's InitializableManager asserts that
            // it has not initialized yet and throws.
            if (initialized) return;
            initialized = true;
            foreach (var initializable in initializables.ToList()) initializable.Initialize();
        }
    }

    public partial class TickableManager
    {
        readonly List<ITickable> tickables;
        readonly List<ILateTickable> lateTickables;
        readonly List<IFixedTickable> fixedTickables;

        public bool IsPaused { get; set; }

        public TickableManager(
            [Inject(Optional = true, Source = InjectSources.Local)] List<ITickable> tickables,
            [Inject(Optional = true, Source = InjectSources.Local)] List<ILateTickable> lateTickables,
            [Inject(Optional = true, Source = InjectSources.Local)] List<IFixedTickable> fixedTickables,
            DiContainer container)
        {
            this.tickables = Ordered.By(container, tickables ?? new List<ITickable>());
            // Only tickables are sorted by execution order in this stub; late and fixed tickables
            // keep the order they were injected in, unlike Zenject's TickableManager, which sorts
            // each of the three lists by its own execution order.
            this.lateTickables = lateTickables ?? new List<ILateTickable>();
            this.fixedTickables = fixedTickables ?? new List<IFixedTickable>();
        }

        public IEnumerable<ITickable> Tickables => tickables;

        public void Add(ITickable tickable) => tickables.Add(tickable);
        public void Add(ILateTickable tickable) => lateTickables.Add(tickable);
        public void Add(IFixedTickable tickable) => fixedTickables.Add(tickable);
        public void Remove(ITickable tickable) => tickables.Remove(tickable);
        public void Remove(ILateTickable tickable) => lateTickables.Remove(tickable);
        public void Remove(IFixedTickable tickable) => fixedTickables.Remove(tickable);

        public void Update() { if (!IsPaused) foreach (var t in tickables.ToList()) t.Tick(); }
        public void LateUpdate() { if (!IsPaused) foreach (var t in lateTickables.ToList()) t.LateTick(); }
        public void FixedUpdate() { if (!IsPaused) foreach (var t in fixedTickables.ToList()) t.FixedTick(); }
    }

    public partial class DisposableManager : IDisposable
    {
        readonly List<IDisposable> disposables;
        readonly List<ILateDisposable> lateDisposables;
        readonly DiContainer container;
        bool disposed, lateDisposed;

        public DisposableManager(
            [Inject(Optional = true, Source = InjectSources.Local)] List<IDisposable> disposables,
            [Inject(Optional = true, Source = InjectSources.Local)] List<ILateDisposable> lateDisposables,
            DiContainer container)
        {
            this.container = container;
            this.disposables = (disposables ?? new List<IDisposable>()).Where(d => !ReferenceEquals(d, this)).ToList();
            this.lateDisposables = lateDisposables ?? new List<ILateDisposable>();
        }

        public void Add(IDisposable disposable) => disposables.Add(disposable);
        public void Add(ILateDisposable disposable) => lateDisposables.Add(disposable);
        public void Remove(IDisposable disposable) => disposables.Remove(disposable);
        public void Remove(ILateDisposable disposable) => lateDisposables.Remove(disposable);

        /// <summary>Disposes in reverse order of binding (lower execution order last), each failure logged.</summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var ordered = Ordered.By(container, disposables);
            ordered.Reverse();
            foreach (var disposable in ordered)
            {
                try { disposable.Dispose(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void LateDispose()
        {
            if (lateDisposed) return;
            lateDisposed = true;
            var ordered = Ordered.By(container, lateDisposables);
            ordered.Reverse();
            foreach (var disposable in ordered)
            {
                try { disposable.LateDispose(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>Runs a context's managers: Initialize on Start (before other behaviours start), ticks every frame, disposal on destroy.</summary>
    [DefaultExecutionOrder(-9999)]
    public partial class MonoKernel : MonoBehaviour
    {
        [InjectLocal] TickableManager tickableManager = null;
        [InjectLocal] InitializableManager initializableManager = null;
        [InjectLocal] DisposableManager disposablesManager = null;
        bool initialized, disposed;

        public bool IsDestroyed => disposed;

        public virtual void Start()
        {
            if (initializableManager != null && !initialized) Initialize();
        }

        public void Initialize()
        {
            if (initialized) return;
            initialized = true;
            initializableManager.Initialize();
        }

        public virtual void Update()
        {
            // Tick only once initialized, so nothing ticks before its Initialize.
            if (initialized) tickableManager?.Update();
        }

        public virtual void FixedUpdate()
        {
            if (initialized) tickableManager?.FixedUpdate();
        }

        public virtual void LateUpdate()
        {
            if (initialized) tickableManager?.LateUpdate();
        }

        public virtual void OnDestroy() => DestroyKernel();

        public void DestroyKernel()
        {
            if (disposed || disposablesManager == null) return;
            disposed = true;
            disposablesManager.Dispose();
            disposablesManager.LateDispose();
        }
    }

    public partial class SceneKernel : MonoKernel { }
    public partial class ProjectKernel : MonoKernel { }
    public partial class DefaultGameObjectKernel : MonoKernel { }
}
