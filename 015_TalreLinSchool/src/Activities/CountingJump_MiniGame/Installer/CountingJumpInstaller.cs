/*
 * Registers factories with the dependency container for the jump game's numeric pads (a normal and
 * a negative variant), players and platforms. Each factory creates a new instance of its
 * inspector-assigned prefab and gives the object a fixed name.
 */
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.View;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Installer
{
    public class CountingJumpInstaller : MonoInstaller
    {
        public NumericPad numericPadPrefab;
        public NumericPad numericPadNegativePrefab;
        public Transform numericPadContainer;

        public Player playerPrefab;
        public Transform playerContainer;

        public Platform platformPrefab;
        public Transform platformContainer;

        public override void InstallBindings()
        {
            // The two NumericPad bindings are told apart by their factory types, so Factory and
            // FactoryNegative build from different prefabs.
            Container.BindFactory<NumericPad, NumericPad.Factory>().FromComponentInNewPrefab(numericPadPrefab).WithGameObjectName("NumericPad");
            Container.BindFactory<NumericPad, NumericPad.FactoryNegative>().FromComponentInNewPrefab(numericPadNegativePrefab).WithGameObjectName("NumericPadNegative");
            Container.BindFactory<Player, Player.Factory>().FromComponentInNewPrefab(playerPrefab).WithGameObjectName("Player");
            Container.BindFactory<Platform, Platform.Factory>().FromComponentInNewPrefab(platformPrefab).WithGameObjectName("Platform");
        }
    }
}
