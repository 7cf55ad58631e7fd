/*
 * Binds the number line controller assigned in the inspector as the single INumberLineController,
 * so the container hands out that existing instance instead of creating one.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class NumberLineControllerInstaller : MonoInstaller
    {
        /// <summary>
        /// managed manually
        /// </summary>
        [SerializeField]
        NumberLineController numberLineController;

        public override void InstallBindings()
        {
            Container.Bind<INumberLineController>().FromInstance(numberLineController).AsSingle();
        }
    }
}
