/*
 * A ScriptableObject installer that binds each listed element as its own ISceneCustomElement
 * instance. The SceneCustomizationContainer receives all of them together as its injected list.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.SceneCustomizer
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Scene Customizer/Create ScriptableSceneCustomElementBundle", fileName = "ScriptableSceneCustomElementBundle")]
    public class ScriptableSceneCustomElementBundle : ScriptableObjectInstaller
    {
        [SerializeField] List<SceneCustomizationContainer.SceneCustomElement> elements;
        
        public override void InstallBindings()
        {
            foreach (var element in elements)
            {
                Container.Bind<ISceneCustomElement>().FromInstance(element);
            }
        }
    }
}
