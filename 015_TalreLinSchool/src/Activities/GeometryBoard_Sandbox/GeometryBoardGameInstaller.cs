using UnityEngine;
using Zenject;
using VALROVIA.GeometryBoard;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox
{
    public class GeometryBoardGameInstaller : MonoInstaller
    {
        [SerializeField] GeometryBoardMain geometryBoardMain;

        public override void InstallBindings()
        {
            // Makes the board available to components that use [Inject], such as the state
            // manager.
            Container.BindInstance(geometryBoardMain);
        }
    }
}
