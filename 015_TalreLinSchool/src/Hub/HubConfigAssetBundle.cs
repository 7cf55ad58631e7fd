/*
 * Defines the asset holding the hub's prefab and sprite references, and the Zenject installers
 * that tie its lifetime to a container. HubConfigAssetBundleMonoInstaller passes its injected
 * HubConfig and loader to HubConfigAssetBundleInstaller, which loads the bundle while binding and
 * unloads it on disposal.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using TalreLin.School.Products;
using System;

namespace TalreLin.School.Hub
{
    [CreateAssetMenu(fileName = "HubConfigAssetBundle", menuName = "TalreLin/School/HubConfigAssetBundle", order = 0)]
    public class HubConfigAssetBundle : ScriptableObject
    {
        public GameObject digipadSkinn;
        public GameObject avatar;
        public GameObject progressionLine;
        public GameObject sessionTitleBar;
        public GameObject chapterTitleBar;

        public List<Sprite> startedAtLevelSprites = new List<Sprite>();

    }

    public class HubConfigAssetBundleInstaller : global::Zenject.Installer<HubConfig, IProductResourceLoader, HubConfigAssetBundleInstaller>, IDisposable
    {
        [Inject] HubConfig hubConfig;
        [Inject] IProductResourceLoader loader;

        public override void InstallBindings()
        {
            hubConfig.Load(loader);
            // Binding itself as IDisposable lets the container's disposal call Dispose, unloading
            // the bundle when the context goes away.
            Container.Bind<IDisposable>().FromInstance(this);
        }

        public void Dispose()
        {
            hubConfig.Unload();
        }
    }

    public class HubConfigAssetBundleMonoInstaller : MonoInstaller
    {
        [Inject] HubConfig hubConfig;
        [Inject] IProductResourceLoader loader;

        public override void InstallBindings()
        {
            HubConfigAssetBundleInstaller.Install(Container, hubConfig, loader);
        } 
    }
}
