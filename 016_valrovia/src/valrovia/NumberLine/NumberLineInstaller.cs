using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Binds the scene's number line as the INumberLine and the INumberLineUpdatedRequesterController injected elsewhere.
    /// </summary>
    public class NumberLineInstaller : MonoInstaller
    {
        [SerializeField]
        private NumberLineBehaviour numberLine;

        public override void InstallBindings()
        {
            Container.Bind(typeof(INumberLine), typeof(INumberLineUpdatedRequesterController)).FromInstance(numberLine).AsSingle();
        }
    }
}
