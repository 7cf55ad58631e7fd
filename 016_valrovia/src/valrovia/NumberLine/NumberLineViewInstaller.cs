/*
 * Binds the inspector-assigned NumberLineView as the single INumberLineView instance that Zenject
 * injects elsewhere.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class NumberLineViewInstaller : MonoInstaller
    {
        [SerializeField]
        private NumberLineView numberLineViewCanvas;

        public override void InstallBindings()
        {
            Container.Bind<INumberLineView>().FromInstance(numberLineViewCanvas).AsSingle(); 
        }
    }
}
