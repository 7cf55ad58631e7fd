/*
 * Binds the inspector-assigned drawing component into the dependency container.
 */
using Zenject;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    public class SymmetryDrawInstaller : MonoInstaller
    {
        [UnityEngine.SerializeField] private SymmetryDraw symmetryDraw;

        public override void InstallBindings()
        {
            Container.BindInstance(symmetryDraw);
        }
    }
}
