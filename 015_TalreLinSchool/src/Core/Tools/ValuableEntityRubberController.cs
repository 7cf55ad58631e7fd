/*
 * Removes valuables that the optionally injected rubber picks. Each picked GameObject that carries
 * a ValuableBase is passed to the entity manager's DestroyEntity, and objects without one are
 * ignored. The handler is subscribed on Awake and removed on destroy, and both steps are skipped
 * when no rubber is bound.
 */
using TalreLin.School.Core.Tools.EntitySystem;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;
using UnityEngine;

namespace TalreLin.School.Core.Tools
{
    public class ValuableEntityRubberController : MonoBehaviour
    {
        [InjectOptional]
        private Rubber rubber;

        [SerializeField]
        private ValuableEntityManager entityManager;

        void Awake()
        {
            if (rubber != null)
            {
                rubber.onPickGameObject += DestroyEntity;
            }
        }

        void DestroyEntity(GameObject entity)
        {
            ValuableBase valuablecomponent = entity.GetComponent<ValuableBase>();
            if (valuablecomponent != null)
            {
                entityManager.DestroyEntity(valuablecomponent);
            }
        }

        void OnDestroy()
        {
            if (rubber != null)
            {
                rubber.onPickGameObject -= DestroyEntity;
            }
        }
    }
}
