/*
 * Registers the serialized transitioner in the Zenject container under MonoTransitioner and its
 * interfaces, so any ITransitioner request receives this one instance.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Transitions
{
    public class TransitionerMonoInstaller : MonoInstaller
    {
        [SerializeField]
        private MonoTransitioner monoTransitioner;

        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<MonoTransitioner>()
                .FromInstance(monoTransitioner);
        }
    }
}
