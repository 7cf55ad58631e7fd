/*
 * Places prefabs into scene containers chosen by anchor. The installer binds itself by its
 * interfaces. On Start it takes every injected ISceneCustomElement and instantiates that element's
 * prefab under each container with a matching anchor. An element matching no container produces
 * nothing, and one matching several is instantiated in each. After creation, the instance is moved
 * by the element's sibling mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.SceneCustomizer
{
    public class SceneCustomizationContainer : MonoInstaller, ISceneCustomizationContainer
    {
        [System.Serializable]
        public class SceneCustomContainer
        {
            public Transform transform;
            public TextAnchor anchor;
        }
        
        [System.Serializable]
        public class SceneCustomElement : ISceneCustomElement
        {
            [SerializeField] TextAnchor anchor;
            [SerializeField] string prefabResource;
            [SerializeField] GameObject prefab;
            
            /// <summary>
            /// A non-empty resource path wins over the direct prefab reference. The path is loaded
            /// through Resources on every read.
            /// </summary>
            public GameObject Prefab => !string.IsNullOrEmpty(prefabResource) ? Resources.Load<GameObject>(prefabResource) : prefab;
            public TextAnchor Anchor => anchor;

            /// <summary>
            /// Used only in Index mode. The default int.MaxValue is clamped to the child count when
            /// placed.
            /// </summary>
            [SerializeField] int siblingIndex = int.MaxValue;
            public int SiblingIndex => siblingIndex;
            [SerializeField] SiblingIndexMode siblingIndexMode = SiblingIndexMode.Last;
            public SiblingIndexMode SiblingMode => siblingIndexMode;
        }
        
        
        [Inject] IInstantiator instantiator;
        [Inject] List<ISceneCustomElement> sceneCustomElements;
        
        [SerializeField] public List<SceneCustomContainer> containers;

        public override void InstallBindings()
        {
            // Binds this scene instance to all of its interfaces, so other code can call
            // AddCustomElement at run time.
            Container.BindInterfacesTo<SceneCustomizationContainer>().FromInstance(this);
        }

        public override void Start()
        {
            foreach (var element in sceneCustomElements)
            {
                AddCustomElement(element);
            }
        }

        IEnumerable<SceneCustomContainer> GetContainers(TextAnchor anchor)
        {
            return containers.Where(container => container.anchor == anchor);
        }

        public List<SceneCustomContainer> Containers { get => containers; set => containers = value; }
        
        public void AddCustomElement(ISceneCustomElement element)
        {
            foreach (var container in GetContainers(element.Anchor))
            {
                var instance = instantiator.InstantiatePrefab(element.Prefab, container.transform);

                switch (element.SiblingMode)
                {
                    case SiblingIndexMode.First:
                        instance.transform.SetAsFirstSibling();
                        break;
                    case SiblingIndexMode.Last:
                        instance.transform.SetAsLastSibling();
                        break;
                    case SiblingIndexMode.Index:
                        // The index is clamped to between 0 and the child count, which includes
                        // the new instance. For example, an index of 7 in a container that now has
                        // 3 children becomes 3.
                        instance.transform.SetSiblingIndex(Mathf.Clamp(element.SiblingIndex, 0, container.transform.childCount));
                        break;
                    default:
                        // Reached only for a mode value outside the three cases, after the
                        // instance has already been created.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
