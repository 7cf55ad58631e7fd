/*
 * Drives particle feedback for group drags. When a drag starts on a group whose count is below its
 * member slots, a magnet effect is created, keyed by the group's first member, and follows the
 * pointer on each drag event. Ending the drag stops and destroys that effect. Completing the group
 * replaces it with an end effect at the same spot. All lookups go through the effects dictionary,
 * so callbacks for groups that never got an effect do nothing. Every handler expects members to be
 * non-empty, since it calls First().
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using Zenject;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueGrouperPointerEffectController : MonoBehaviour, PlaceValueEntityGrouper.IBeginGroupDragHandler, PlaceValueEntityGrouper.IGroupHandler, PlaceValueEntityGrouper.IDragGroupHandler, PlaceValueEntityGrouper.IEndGroupDragHandler, PlaceValueEntityGrouper.IGroupCompleteHandler {
        [SerializeField]
        private ParticleSystem dragMagnetParticlesPrefab;
        [SerializeField]
        private ParticleSystem dragSuperMagnetParticlesPrefab;
        [SerializeField]
        private ParticleSystem particleEndPrefab;
        [SerializeField]
        private Camera camera;
        
        /// <summary>
        /// Live drag effects keyed by each group's first member; an entry exists only between
        /// begin-drag and end-drag or completion.
        /// </summary>
        private readonly Dictionary<PlaceValueCube.Entity.PlaceValueCube, ParticleSystem> effects = new Dictionary<PlaceValueCube.Entity.PlaceValueCube, ParticleSystem>();
        
        public void OnBeginDragHandler(PlaceValueEntityGroup group, PointerEventData data) {
            // Effects are created only while count is below members.Length.
            if (group.count < group.members.Length) {
                PlaceValueCube.Entity.PlaceValueCube entity = group.members.First();
                CreateGrouperEffect(group);
                UpdateEntityEffectPosition(entity, data);
            }
        }

        public void OnDragGroupHandler(PlaceValueEntityGroup group, PointerEventData data) {
            UpdateEntityEffectPosition(group.members.First(), data);
        }

        public void OnEndGroupDragHandler(PlaceValueEntityGroup group, PointerEventData data) {
            FadeAndRemoveEffect(group.members.First());
        }

        public void OnGroupCompleteHandler(PlaceValueEntityGroup group) {
            CreateGrouperCompleteEffect(group.members.First());
        }
        
        private void CreateGrouperEffect(PlaceValueEntityGroup group) {
            // Exactly 10 slots gets the regular magnet and more than 10 gets the super magnet.
            // Fewer than 10 gets no entry, so the later handlers find nothing for that group.
            if (group.members.Length == 10) {
                // Add requires that this member has no entry yet; the end-drag and completion
                // handlers are what remove entries.
                effects.Add(group.members.First(), Instantiate(dragMagnetParticlesPrefab));
            } else if (group.members.Length > 10) {
                effects.Add(group.members.First(), Instantiate(dragSuperMagnetParticlesPrefab));
            }
        }

        private void FadeAndRemoveEffect(PlaceValueCube.Entity.PlaceValueCube entity) {
            if (effects.ContainsKey(entity)) {
                ParticleSystem particles = effects[entity];
                // Destroy follows Stop immediately, so particles already emitted disappear with
                // the object.
                particles.Stop();
                Destroy(particles.gameObject);
                effects.Remove(entity);
            }
        }
        
        private void UpdateEntityEffectPosition(PlaceValueCube.Entity.PlaceValueCube entity, PointerEventData data) {
            if (effects.ContainsKey(entity)) {
                ParticleSystem particles = effects[entity];
                // The Vector2 pointer position becomes a screen point with z 0 before conversion,
                // and the resulting world z is then forced to 0.
                Vector3 position = camera.ScreenToWorldPoint(data.position);
                position.z = 0;
                particles.transform.position = position;
            }
        }
        
        private void CreateGrouperCompleteEffect(PlaceValueCube.Entity.PlaceValueCube entity) {
            if (effects.ContainsKey(entity)) {
                ParticleSystem draggingParticles = effects[entity];
                Vector3 position = draggingParticles.transform.position;
                // Removing the entry first means a following end-drag for the same member finds
                // nothing and returns.
                effects.Remove(entity);
                Destroy(draggingParticles.gameObject);
                // The end effect keeps the drag effect's x and y but sits at z = 10. It is not
                // stored in effects, so nothing in this class destroys it.
                position.z = 10;
                ParticleSystem completedParticles = Instantiate(particleEndPrefab);
                completedParticles.transform.position = position;
            }
        }
    }
}
