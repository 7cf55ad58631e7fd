/*
 * Binds the scene's board and its settings, both set in the inspector, into the dependency
 * container so other components can receive them by injection.
 */
using UnityEngine;
using Zenject;
using VALROVIA.GeometryBoard;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox
{
    public class GeometryBoardGameInstaller : MonoInstaller
    {
        [SerializeField] GeometryBoardMain geometryBoardMain;
        [SerializeField] GeometryBoardMain.Settings geometryBoardSettings;

        public override void InstallBindings()
        {
            // Each bound instance is the one assigned in the inspector.
            Container.BindInstance(geometryBoardMain);
            // The board creates its elastics and stickers from these prefabs.
            Container.BindInstance(geometryBoardSettings);
        }
    }
}
