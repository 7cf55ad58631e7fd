/*
 * Connects the trash widget to the entity manager. A completed long press on the trash destroys
 * every entity. Ending a group drag with the group's first member over the trash destroys each
 * non-null member of that group. Both paths play the trash effect before asking the manager to
 * destroy, and trashEnabled gates both paths.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueEntityDestroyerViewController : MonoBehaviour, PlaceValueEntityGrouper.IEndGroupDragHandler, PlaceValueEntityGrouper.IGroupHandler {
        [SerializeField]
        private PlaceValueEntityDestroyerView trash;
        [SerializeField]
        private PlaceValueEntityManager entityManager;

        private bool trashEnabled = true;

        /// <summary>
        /// Sets the flag and also hides or shows the trash widget itself.
        /// </summary>
        public void EnableTrash(bool enable) {
            trashEnabled = enable;
            trash.gameObject.SetActive(enable);
        }
        
        private void Start() {
            trash.OnSuccess += OnSuccess;
        }

        private void OnDestroy() {
            trash.OnSuccess -= OnSuccess;
        }

        /// <summary>
        /// Subscribed in Start and removed in OnDestroy; it does nothing while the trash is
        /// disabled.
        /// </summary>
        private void OnSuccess() {
            if (trashEnabled) {
                DestroyAllEntities();
            }
        }

        public void OnEndGroupDragHandler(PlaceValueEntityGroup group, PointerEventData data) {
            // An empty group is ignored. Only the first member's collider decides whether the
            // whole group was dropped on the trash.
            if (group.count > 0) {
                PlaceValueCube.Entity.PlaceValueCube entity = group.members[0];
                Vector3 entityPosition = entity.TransformPerspective.Position;
                entityPosition.z = 0;
                // Keeps the collider's world-space size but replaces its center with the entity's
                // perspective position. Intersects2D then flattens that center onto the trash's z
                // plane.
                Bounds bounds = entity.GetComponent<BoxCollider>().bounds;
                Vector3 center = entity.TransformPerspective.Position;
                bounds.center = center;
                if (trash.Intersects2D(bounds)) {
                    // Members are destroyed one at a time, so trash.Play runs once per destroyed
                    // member.
                    foreach (PlaceValueCube.Entity.PlaceValueCube entry in group.members) {
                        if (entry != null && trashEnabled) {
                            DestroyEntity(entry);
                        }
                    }
                }
            }
        }

        private void DestroyEntity(PlaceValueCube.Entity.PlaceValueCube entity) {
            trash.Play();
            entityManager.DestroyEntity(entity);
        }

        private void DestroyAllEntities() {
            trash.Play();
            entityManager.DestroyAll();
        }
    }
}
