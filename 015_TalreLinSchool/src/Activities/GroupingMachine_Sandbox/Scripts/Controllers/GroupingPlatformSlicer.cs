/*
 * Lets a player cut a chain of attached grouping platforms with a roughly vertical swipe on empty
 * space. Update starts a stroke when one touch drags with nothing touchable under it and no entity
 * is being dragged. Each frame, TrySlicingInIncrementalSteps samples the path since the previous
 * frame at one-pixel steps. The first sample inside a platform's slice area fixes that platform
 * and the entry point, and later samples test the angle from that entry point. A successful split
 * plays a sound and calls OnEndDrag, which clears the stroke state that OnStartDrag set up.
 */
using UnityEngine;
using Zenject;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupingPlatformSlicer : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        GroupingPlatformManager groupingPlatformManager;

        [SerializeField]
        GroupableEntityManager groupableEntityManager;

        [SerializeField]
        ParticleSystem particleSystemPrefab;

        [SerializeField]
        AudioClip zipScratchAudioClip;
        #endregion

        #region Properties
        /// <summary>
        /// Write-only switch read at the top of Update; turning it off stops all processing but
        /// leaves any stroke in progress as it is.
        /// </summary>
        public bool SlicingEnabled { set { slicingEnabled = value; } }
        #endregion

        #region Injected Dependencies

        [Inject]
        MultiTouchMgr touchMgr;

        [Inject]
        IInstantiator factory;

        #endregion

        #region Fields
        bool isDragging = false;
        Vector3 lastMousePosition = Vector3.zero;
        /// <summary>
        /// Screen position of the first sample that fell inside currentGroupingPlatform's slice
        /// area; it is the origin for every later angle test.
        /// </summary>
        Vector3 screenSliceEntryPoint = Vector3.zero;
        ParticleSystem currentParticle = null;
        AudioSource zipScratchAudioSource = null;
        /// <summary>
        /// Holds the platform for the rest of the stroke once it is found; only OnEndDrag clears
        /// it, so one stroke can cut at most one platform.
        /// </summary>
        GroupingPlatform currentGroupingPlatform = null;
        Camera camera = null;

        // if the cut is within this angle of a line between the mouseEntryPoint and the mouseExitPoint
        // then the cut will go through.
        float sliceAngleTreshold = 20;

        bool slicingEnabled = true;

        #endregion

        #region Unity Lifecycle methods

        void Awake()
        {
            camera = Camera.main;
        }

        void Update()
        {
            if (!slicingEnabled)
            {
                return;
            }
            if (groupableEntityManager.IsDraggingEntities())
            {
                return;
            }

            // A stroke starts only from a single touch already in the Drag state with no touchable
            // under it, so drags on platforms or tools never start a slice.
            if (touchMgr.GetTouchCount() < 2
                && !isDragging
                && touchMgr.CurrentState == MultiTouchMgr.TouchState.Drag
                && touchMgr.CurrentTouchable == null)
            {
                OnStartDrag();
            }

            if (isDragging)
            {
                if (touchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
                {
                    TrySlicingInIncrementalSteps();
                }

                // This is updated after the slicing pass so the next frame's steps begin where
                // this frame's steps ended.
                lastMousePosition = touchMgr.MousePosition();

                UpdateParticlePosition();
                CheckDragEnded();
            }
        }

        /// <summary>
        /// Walks the segment from the previous frame's position to the current one, so fast swipes
        /// do not skip a thin slice area.
        /// </summary>
        void TrySlicingInIncrementalSteps()
        {
            Vector3 delta = touchMgr.MousePosition() - lastMousePosition;
            float magnitude = delta.magnitude;
            Vector3 direction = delta.normalized;

            // Example: a 3.5-pixel move samples at offsets 0, 1, 2 and 3. The do-while always runs
            // one sample, even when there was no movement and the direction is zero. The loop
            // stops early when a slice ends the drag.
            float i = 0;
            float increment = 1;
            do
            {
                Vector3 movedPosition = lastMousePosition + direction * i;
                SliceAtPosition(movedPosition);
                i += increment;
            } while (i < magnitude && isDragging);
        }

        void UpdateParticlePosition()
        {
            if (currentParticle)
            {
                Vector3 particlePos = camera.ScreenToWorldPoint(lastMousePosition);
                // Flattening z keeps the trail at depth 0 whatever depth ScreenToWorldPoint
                // returns.
                particlePos.z = 0;
                currentParticle.transform.position = particlePos;
            }
        }

        /// <summary>
        /// A second touch also ends the stroke, matching the fewer-than-two-touches rule that
        /// starts it.
        /// </summary>
        void CheckDragEnded()
        {
            if (touchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp
                || touchMgr.CurrentState == MultiTouchMgr.TouchState.None
                || touchMgr.GetTouchCount() >= 2)
            {
                OnEndDrag();
            }
        }
        #endregion

        #region Private methods
        private void OnStartDrag()
        {
            isDragging = true;
            lastMousePosition = touchMgr.MousePosition();

            // The trail is optional; when no prefab is set, currentParticle stays null and
            // UpdateParticlePosition and OnEndDrag skip it.
            if(particleSystemPrefab != null) {
                currentParticle = factory.InstantiatePrefabForComponent<ParticleSystem>(particleSystemPrefab);
                currentParticle.transform.parent = transform.parent;
                currentParticle.transform.localScale = Vector3.one;
            }
        }

        void SliceAtPosition(Vector3 mousePosition)
        {
            // The platform is searched only until one is found, and the first match in Platforms
            // order wins.
            if (currentGroupingPlatform == null)
            {
                Vector3 worldPos = camera.ScreenToWorldPoint(mousePosition);
                foreach (GroupingPlatform platform in groupingPlatformManager.Platforms)
                {
                    if (platform.IsPointInsideSliceArea(worldPos))
                    {
                        currentGroupingPlatform = platform;
                        screenSliceEntryPoint = mousePosition;
                        break;
                    }
                }
            }

            // The entry sample itself has a zero direction, so its angle is 0 and it cannot cut; a
            // later sample must move away first.
            if (currentGroupingPlatform != null
                && TrySlicingPlatform(currentGroupingPlatform, screenSliceEntryPoint, mousePosition))
            {
                OnEndDrag();
            }
        }

        bool TrySlicingPlatform(GroupingPlatform groupingPlatform, Vector3 mouseEntryPoint, Vector3 mouseExitPoint)
        {
            // Only slice if other platforms are attached.
            if (groupingPlatform.Model.CountPlatformsAttachedBefore(groupingPlatform) == 0)
            {
                return false;
            }

            Vector2 direction = mouseExitPoint - mouseEntryPoint;
            // The result is the stroke's angle from horizontal, folded into 0 to 180 by the
            // remainder and Abs. Straight up (0,100) gives 90 and straight down (0,-100) gives
            // |-90| = 90, so both cut. A slanted stroke (20,100) gives about 79, which also cuts,
            // while a horizontal stroke gives 0 and does not. A false result keeps the stroke
            // alive so it can still bend toward vertical.
            float angleToHorizontal = System.Math.Abs(Mathf.Rad2Deg * (Mathf.Atan2(direction.y, direction.x) % Mathf.PI));

            // if its within the treshold on the task
            if (angleToHorizontal > (90 - sliceAngleTreshold) && angleToHorizontal < (90 + sliceAngleTreshold))
            {
                PlayZipScratchAudio();
                groupingPlatform.Split();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The previous zip sound's GameObject is destroyed before a new one plays, so strokes made
        /// in quick succession keep only one source from this class.
        /// </summary>
        private void PlayZipScratchAudio()
        {
            if(zipScratchAudioSource != null) {
                Destroy(zipScratchAudioSource.gameObject);
            }
            zipScratchAudioSource = SoundMgr.PlaySoundOnCam(zipScratchAudioClip, 0.1f, false);
        }

        void OnEndDrag()
        {
            // The guard lets both SliceAtPosition and CheckDragEnded call this in the same frame
            // without running the teardown twice.
            if (isDragging)
            {
                isDragging = false;
                if (currentParticle)
                {
                    Destroy(currentParticle.gameObject);
                    currentParticle = null;
                }

                currentGroupingPlatform = null;
            }
        }
        #endregion
    }
}
