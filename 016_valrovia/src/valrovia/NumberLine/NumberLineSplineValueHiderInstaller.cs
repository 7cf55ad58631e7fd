/*
 * Binds the inspector-assigned value hider as a single Zenject instance, so every class that
 * injects it receives this same component.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class NumberLineSplineValueHiderInstaller : MonoInstaller
    {
        [SerializeField]
        private NumberLineSplineValueHider numberLineSplineValueHider; 

        public override void InstallBindings()
        {
            Container.Bind<NumberLineSplineValueHider>().FromInstance(numberLineSplineValueHider).AsSingle();
        }
    }
}
