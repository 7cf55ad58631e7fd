/*
 * Listens to an optionally injected Rubber and, for each object it picks that carries a
 * PlaceValueCube component, has the entity manager destroy that cube; the handler is attached in
 * Awake and detached in OnDestroy.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools
{
    public class PlaceValueEntityRubberController : MonoBehaviour
    {
        [InjectOptional]
        private Rubber rubber;
        [SerializeField]
        private PlaceValueEntityManager entityManager;

        private void Awake()
        {
            if (rubber != null)
            {
                rubber.onPickGameObject += DestroyEntity;
            }
        }

        private void DestroyEntity(GameObject entity)
        {
            // Only the picked object itself is checked, not its parents or children.
            var cube = entity.GetComponent<PlaceValueCube.Entity.PlaceValueCube>();
            if(cube != null)
            {
                entityManager.DestroyEntity(cube);
            }
        }

        private void OnDestroy()
        {
            if (rubber != null)
            {
                rubber.onPickGameObject -= DestroyEntity;
            }
        }
    }
}
