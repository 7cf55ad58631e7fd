/*
 * When a dragged group of same-place cubes is released with 10 or more members and a next place
 * configured, shows a quick-time button; on success every full ten of cubes is replaced by one
 * cube of the next place and leftover cubes stay. While a group is dragged, Update pulses the
 * colours of the members that would be converted. Each pending conversion is an UpscaleOperation
 * coroutine kept in operations, so a new drag or CancelInteraction can cancel it. Child handler
 * components hear about removals before and additions after, and in Chained mode the new cubes can
 * start a further operation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers {
    
    using Entity;

    public class PlaceValueEntityUpscaler : MonoBehaviour, PlaceValueEntityGrouper.IEndGroupDragHandler,
        PlaceValueEntityGrouper.IGroupHandler, IPlaceValueEntityColorModeHandler, ICancellableInteractionController,
        PlaceValueEntityEventSystem.IBeginDragHandler {
        /// <summary>
        /// Both handler arrays stay null until Start has filled them from child components.
        /// </summary>
        IPlaceValueEntityGroupUpscaleRemovalHandler[] upscaleRemovalHandlers;
        IPlaceValueEntityGroupUpscaleAdditionHandler[] upscaleAdditionHandlers;
        [Inject] PlaceValueEntityManager.Settings cubeSettings;
        [SerializeField] PlaceValueEntityGrouper grouper;
        [SerializeField] PlaceValueEntityManager entityManager;
        /// <summary>
        /// Seconds the marked cubes take to fade back to their original colour once an operation
        /// has held them 0.5 s.
        /// </summary>
        [SerializeField] float colorUpscaleDuration = 5.0f;
        [SerializeField] AnimationCurve upscaleAnimationCurve;
        [SerializeField] PlaceValueEntityAnimator entityAnimator;
        [SerializeField] QuickTimeButton upscalerViewPrefab;
        [SerializeField] Transform upscalerViewContainer;
        [SerializeField] CameraPerspective.Scripts.CameraPerspective perspectiveCamera;
        [SerializeField] private UpscalingMode mode = UpscalingMode.Chained;
        public IPlaceValueEntityGroupUpscaleRemovalHandler[] UpscaleRemovalHandlers => upscaleRemovalHandlers;
        public IPlaceValueEntityGroupUpscaleAdditionHandler[] UpscaleAdditionHandlers => upscaleAdditionHandlers;
        PlaceValueEntityColorMode colorMode;
        /// <summary>
        /// Operations still waiting on their button; each removes itself when its coroutine ends.
        /// </summary>
        readonly List<UpscaleOperation> operations = new List<UpscaleOperation>();
        public event InteractionEvent OnInteractionStart;
        public event InteractionEvent OnInteractionEnd;
        public UpscalingMode Mode => mode;
        private void Start() {
            upscaleRemovalHandlers = GetComponentsInChildren<IPlaceValueEntityGroupUpscaleRemovalHandler>();
            upscaleAdditionHandlers = GetComponentsInChildren<IPlaceValueEntityGroupUpscaleAdditionHandler>();
        }
        private void Update() {
            // The marked cubes pulse for as long as a group is being dragged.
            foreach (PlaceValueEntityGroup group in grouper.DraggingGroups) {
                if (group.dragging) {
                    UpdateUpscalingColors(group);
                }
            }
        }
        public void OnPlaceValueEntityColorModeChanged(PlaceValueEntityColorMode colorMode) {
            this.colorMode = colorMode;
        }
        public void OnBeginDrag(Entity.PlaceValueCube entity, PointerEventData data) {
            // Starting to drag any cube cancels every pending upscale button.
            CancelInteraction();
        }
        public void OnEndGroupDragHandler(PlaceValueEntityGroup group, PointerEventData data) {
            // Only the first member's active flag is checked; a group of 9 or fewer, an
            // inactive one, or one with no next place configured just has its colours reset.
            if (enabled && group.count >= 10 && group.members.First().active && cubeSettings.ContainsSetting(group.place + 1)) {
                StartCoroutine(StartUpscalingOperation(group));
            } else {
                ResetUpscalingColors(group);
            }
        }
        public void CancelInteraction() {
            operations.ForEach((o) => o.Cancel());
        }
        /// <summary>
        /// Needs at least 10 entities and a setting for the place after the first entity's; the
        /// other entities' places are not checked.
        /// </summary>
        public bool AreUpscalable(IEnumerable<Entity.PlaceValueCube> entities) {
            //check if the next place exists and if the group count is greater or equal than 10
            return !(entities.Count() < 10) && cubeSettings.ContainsSetting(entities.First().Place + 1);
        }
        private IEnumerator StartUpscalingOperation(PlaceValueEntityGroup group) {
            // Interaction events frame the whole operation; in Chained mode the next operation's
            // start fires from inside this one, before this one's end.
            if(OnInteractionStart != null) {
                OnInteractionStart(this);
            }
            UpscaleOperation operation =
                new UpscaleOperation(this, group, Instantiate(upscalerViewPrefab, upscalerViewContainer), perspectiveCamera);
            operations.Add(operation);
            yield return operation.Operation();
            operations.Remove(operation);
            if(OnInteractionEnd != null) {
                OnInteractionEnd(this);
            }
        }
        private void UpdateUpscalingColors(PlaceValueEntityGroup group) {
            int count = group.count;
            int place = group.place;
            // Members are walked from the last down: the last remainder members keep their
            // original colour and the rest, the ones a conversion would consume, pulse. With 23
            // members, indices 22 to 20 stay and 19 to 0 pulse.
            int firstIndex = group.count - 1;
            int remainder = count % 10;
            int quotient = count - remainder;
            int nextPlace = place + 1;
            if(quotient > 0 && cubeSettings.ContainsSetting(nextPlace)) {
                var nextPlaceSettings = cubeSettings.GetSetting(nextPlace);
                for(int i = firstIndex; i >= 0; i--) {
                    Entity.PlaceValueCube member = group.members[i];
                    if(i > firstIndex - remainder) {
                        member.animation.StartColor(member.originalColor);
                    }
                    else {
                        // In BlackAndWhite mode the pulse runs white to grey instead of towards
                        // the next place's colour.
                        Color originalColor = colorMode == PlaceValueEntityColorMode.Color ? member.originalColor : Color.white;
                        Color targetColor = colorMode == PlaceValueEntityColorMode.Color ? nextPlaceSettings.color : Color.grey;
                        member.animation.StartColorYoyo(originalColor, targetColor);
                    }
                }
            }
        }
        private void ResetUpscalingColors(PlaceValueEntityGroup group) {
            // Only members whose colour differs from the mode's resting colour get a new
            // animation, so settled cubes are not restarted.
            for(int i = 0, size = group.count; i < size; i++) {
                Entity.PlaceValueCube member = group.members[i];
                if(colorMode == PlaceValueEntityColorMode.Color) {
                    if(!member.originalColor.Equals(member.color)) {
                        member.animation.StartColor(member.originalColor);
                    }
                }
                else if(colorMode == PlaceValueEntityColorMode.BlackAndWhite) {
                    if(!member.color.Equals(Color.white)) {
                        member.animation.StartColor(Color.white);
                    }
                }
            }
        }
        /// <summary>
        /// One pending upscale: the group, its own quick-time button instance and the camera used
        /// to place that button over the group.
        /// </summary>
        private class UpscaleOperation {
            private PlaceValueEntityUpscaler upscaler;
            private PlaceValueEntityGroup group;
            private QuickTimeButton button;
            private readonly CameraPerspective.Scripts.CameraPerspective perspectiveCamera;

            public UpscaleOperation(PlaceValueEntityUpscaler upscaler, PlaceValueEntityGroup group,
                QuickTimeButton button, CameraPerspective.Scripts.CameraPerspective perspectiveCamera) {
                this.upscaler = upscaler;
                this.group = group;
                this.button = button;
                this.perspectiveCamera = perspectiveCamera;
            }

            public void Cancel() {
                button.Cancel();
                // Restores every member whose animated colour is off its original, undoing the
                // hold or fade started by Operation.
                foreach (Entity.PlaceValueCube member in group.Members()) {
                    if(member.animation.color != member.originalColor) {
                        member.animation.StartColor(member.originalColor);
                    }
                }
            }

            public void UpdatePosition() {
                // Runs every frame while the button waits; bounds come from the camera position,
                // and z is zeroed in world and local space so the button stays on its container's
                // plane.
                Bounds bounds = group.Members().CalculateBounds2D(group.place, perspectiveCamera.transform.position);
                Vector3 center = bounds.center;
                center.z = 0.0f;
                button.gameObject.SetActive(true);
                button.transform.position = center;
                Vector3 localPosition = button.transform.localPosition;
                localPosition.z = 0f;
                button.transform.localPosition = localPosition;
            }

            public IEnumerator Operation() {
                //make sure the cubeSettings colors are applied until the upscaling is finished
                int firstIndex = group.count - 1;
                int count = group.count;
                int remainder = count % 10;
                // Holds each to-be-converted member at its current colour by animating towards
                // that colour over 0.5 s, ending the drag pulse.
                for(int i = firstIndex - remainder; i >= 0; i--) {
                    Entity.PlaceValueCube member = group.members[i];
                    member.animation.StartColor(member.animation.color, 0.5f);
                }
                float elapsed = 0f;
                bool reset = true;
                button.Launch();
                while(button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Run) {
                    // Only the first member is checked; once it is inactive the operation is
                    // cancelled.
                    if(!group.members[0].active) {
                        Cancel();
                    }
                    elapsed += Time.deltaTime;
                    // After the 0.5 s hold, the marked members fade back to their original colours
                    // over colorUpscaleDuration, once only.
                    if(elapsed > 0.5f & reset) {
                        reset = false;
                        for(int i = firstIndex - remainder; i >= 0; i--) {
                            Entity.PlaceValueCube member = group.members[i];
                            member.animation.StartColor(member.originalColor, upscaler.colorUpscaleDuration);
                        }
                    }
                    UpdatePosition();
                    yield return 0;
                }
                // Any other final state leaves the cubes in place and calls no handler.
                if(button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Success) {
                    //before events
                    foreach (var handler in upscaler.UpscaleRemovalHandlers) {
                        handler.BeforeGroupUpscaled(group);
                    }
                    // UpscaleEnumerable is lazy; copying it into a List runs it in full,
                    // destroying the converted cubes and creating the new ones before the addition
                    // handlers see them.
                    List<Entity.PlaceValueCube> upscaleEnumerable = new List<Entity.PlaceValueCube>(upscaler.UpscaleEnumerable(group));
                    //after event
                    foreach (var handler in upscaler.UpscaleAdditionHandlers) {
                        handler.GroupUpscaled(upscaleEnumerable);
                    }
                    //chained upscaling
                    if(upscaler.Mode == UpscalingMode.Chained && upscaler.AreUpscalable(upscaleEnumerable)) {
                        upscaler.StartCoroutine(
                            upscaler.StartUpscalingOperation(new PlaceValueEntityGroup(upscaleEnumerable)));
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least 10 members, since member 9's position is read. With 23 members, remainder
        /// is 3 and quotient 20, so 2 new entities are made, members 19 to 0 are destroyed and 22
        /// to 20 only stop their target animation.
        /// </summary>
        IEnumerable<Entity.PlaceValueCube> UpscaleEnumerable(PlaceValueEntityGroup group) 
        {
            int count = group.count;
            int place = group.place;
            int firstIndex = group.count - 1;
            Vector3 originalScale = group.members[0].size;
            int remainder = count % 10;
            int quotient = count - remainder;
            int nextPlace = place + 1;
            int entityCount = quotient / 10;
            // Members 0 and 9 are read before the destroy loop removes them.
            Vector3 start = group.members[0].transform.position;
            Vector3 end = group.members[9].transform.position;
            const float displacementMag = 0.5f;
            for(int i = firstIndex; i >= 0; i--) {
                if(i > firstIndex - remainder) {
                    group.members[i].animation.StopTarget();
                }
                else {
                    entityManager.DestroyEntity(group.members[i]);
                }
            }
            if (entityCount > 0 && cubeSettings.ContainsSetting(nextPlace)) {
                var nextPlaceSettings = cubeSettings.GetSetting(nextPlace);
                Vector3 translation = default(Vector3);
                // If member 9 lies further in z than member 0, the new cubes are offset from
                // member 0 by the integer per-axis scale ratio over 10, times 4.5: a next scale of
                // 10 over an original of 1 gives 10/1/10 = 1, so 4.5 units per axis. Otherwise
                // they start halfway between members 0 and 9.
                if(end.z > start.z) {
                    translation = start + new Vector3(
                        (int)nextPlaceSettings.scale.x / (int)originalScale.x / 10,
                        (int)nextPlaceSettings.scale.y / (int)originalScale.y / 10,
                        (int)nextPlaceSettings.scale.z / (int)originalScale.z / 10) * 4.5f;
                }
                else {
                    translation.x = start.x + (end.x - start.x) * displacementMag;
                    translation.y = start.y + (end.y - start.y) * displacementMag;
                    translation.z = start.z + (end.z - start.z) * displacementMag;
                }
                int displacement = 1;
                var newEntities = entityManager.CreateEntities(nextPlace, entityCount);
                foreach(Entity.PlaceValueCube entity in newEntities) {
                    Vector3 currentTranslation = translation + PlaceValueLayoutUtility.GetPosition(displacement, nextPlace, nextPlaceSettings.scale, nextPlaceSettings.spacing);
                    // Each new cube scales in along the curve and is handed out as soon as it is
                    // positioned.
                    entity.animation.StartScale(upscaleAnimationCurve, 0.0f, 0.45f);
                    entity.transform.position = currentTranslation;
                    displacement++;
                    yield return entity;
                }
            }
        }
        private void OnDrawGizmos() {
            foreach (PlaceValueEntityGroup group in grouper.DraggingGroups) {
                var color = Color.blue;
                color.a = 0.5f;
                Gizmos.color = color;
                Bounds bounds = group.Members().CalculateBounds(group.place);
                Gizmos.DrawCube(bounds.center, bounds.size);
            }
        }
        public enum UpscalingMode {
            /// <summary>
            /// Simple converts once per release; Chained keeps converting while the new cubes still
            /// reach ten.
            /// </summary>
            Simple, Chained
        }
    }
}
