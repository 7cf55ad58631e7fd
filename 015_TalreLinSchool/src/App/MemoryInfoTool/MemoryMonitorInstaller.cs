using System;
using UnityEngine;
using Zenject;

namespace TalreLin.MemoryInfoTool
{
    /// <summary>
    /// Binds the memory monitor: when the system warns that memory runs low, the memory the app holds is logged.
    /// </summary>
    public class MemoryMonitorInstaller : Installer<MemoryMonitorInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<MemoryMonitor>().AsSingle();
        }
    }

    public class MemoryMonitor : IInitializable, IDisposable
    {
        public void Initialize()
        {
            Application.lowMemory += OnLowMemory;
        }

        public void Dispose()
        {
            Application.lowMemory -= OnLowMemory;
        }

        private void OnLowMemory()
        {
            Debug.LogWarning($"===> Low memory: {GC.GetTotalMemory(false) / (1024 * 1024)} MiB managed memory in use");
        }
    }
}
