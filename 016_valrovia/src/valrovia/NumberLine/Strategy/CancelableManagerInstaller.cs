/*
 * Binds the scene's CancelableManager as the single ICancelableManager instance for injection.
 */
using UnityEngine;
using Zenject;


namespace VALROVIA.NumberLine.Strategy
{
    public class CancelableManagerInstaller : MonoInstaller
    {
        [SerializeField]
        private CancelableManager cancelableManager = null;

        public override void InstallBindings()
        {
            Container.Bind<ICancelableManager>().FromInstance(cancelableManager).AsSingle();
        }
    }
}
