/*
 * Ties a pipe button to the spawner controller for entity type T. The injected manager supplies
 * that controller on Init, and the button registers with it; OnDestroy unregisters it again.
 */
using System;
using TalreLin.School.Core.Tools.EntitySystem.Manager;
using TalreLin.School.Core.Tools.EntitySystem.ViewController;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    /// <summary>
    /// Button used to controll the number of numbers generated.
    /// </summary>
    public class PipeButton<T> : PipeButton, IPipeButton<T> where T : MonoBehaviour
    {
        [Inject] protected IEntitySpawnerControllerManager controllerManager;

        protected IEntitySpawnerController<T> currentController;

        public override Type pipeType => typeof(T);

        protected override void Init()
        {
            // Init is called from the base Start, after injection, so controllerManager is set by
            // then.
            currentController = controllerManager.GetCurrentController<T>();
            currentController.RegisterPipeButton(this);
        }

        protected override void OnDestroy()
        {
            // Removes the click listener first, then unregisters from the controller that Init
            // registered with.
            base.OnDestroy();
            currentController.UnRegisterPipeButton(this);
        }

    }
}
