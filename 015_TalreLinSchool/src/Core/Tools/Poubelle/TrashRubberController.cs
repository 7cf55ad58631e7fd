/*
 * When an optional injected Rubber is present, subscribes to its pick event so that an erased
 * object is destroyed through the Trash. The picked object and then each of its ancestors are
 * checked in turn, and the nearest one the Trash lists as destroyable is destroyed; if none
 * qualifies, nothing happens.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Poubelle
{
    public class TrashRubberController : MonoBehaviour
    {
        [InjectOptional] private Rubber rubber;
        [SerializeField] private Trash trash;

        private void Awake()
        {
            // rubber may be absent because it is injected optionally, so both subscribing and
            // unsubscribing are skipped in that case.
            if (rubber)
            {
                rubber.onPickGameObject += EraseGameObject;
            }
        }
        
        private void EraseGameObject(GameObject toErase)
        {
            // Walks up to the scene root, so picking a child of a destroyable object still
            // destroys that object, and only the nearest match.
            for (Transform t = toErase.transform; t != null; t = t.parent)
            {
                if (trash.ContainsObjectToDestroy(t.gameObject))
                {
                    trash.Destroy(t.gameObject);
                    return;
                }
            }
        }

        private void OnDestroy()
        {
            if (rubber)
            {
                rubber.onPickGameObject -= EraseGameObject;
            }
        }
    }
}
