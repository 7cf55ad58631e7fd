/*
 * Pipe button for ValuableBase entities. Its Init replaces the generic one without calling base,
 * fetching the controller by the inspector-set entity type and then registering.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    public class ValuablePipeButton : PipeButton<ValuableBase>
    {
        [SerializeField] EntitySystem.EntityType.EntityType valuableType;

        protected override void Init()
        {
            currentController = controllerManager.GetCurrentController<ValuableBase>(valuableType);
            currentController.RegisterPipeButton(this);
        }
    }
}
