/*
 * Keeps registered number fences spread evenly across a horizontal band while an on/off toggle is
 * on, and zooms the camera out when they stop fitting. Each frame recomputes the band from the
 * creator (or the fence it is making) to the right edge of the view, drops destroyed fences, sorts
 * them by x and eases each one toward a slot with equal gaps around it. AddNoomfence registers a
 * fence and subscribes to its merge events. While a merge animates, the target keeps its place and
 * reserves the combined width, and the gap stays frozen. Zooming through any listed zoom
 * controller turns auto-zoom off until the next fence is added.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

using TalreLin.School.Utilities.Zoom;

namespace TalreLin.School.Core.Tools.Nums.NoomFence.Scripts
{
    public class NoomFenceAutomaticLayout : MonoBehaviour
    {
        [SerializeField] private ToggleSliderSnap onOffSwitch;
        [SerializeField] private NoomFenceCreator noomFenceCreator;
        [SerializeField] private ZoomCamBase[] zoomersInScene;
        
        [SerializeField] private float lerpSpeed = 10f;
        [SerializeField] private float cameraLerpZoomSpeed = 10f;
        /// <summary>
        /// These are orthographic sizes, where a larger size shows more world, so cameraMinZoom is
        /// the upper clamp (most zoomed out) and cameraMaxZoom the lower one.
        /// </summary>
        [SerializeField] private float cameraMaxZoom = 10f;
        [SerializeField] private float cameraMinZoom = 20f;
        
        private Camera mainCamera;
        private float leftLimit;
        private float rightLimit;
        private float layoutAreaWidth;
        private float gapWidth;
        private int fencesCount;
        /// <summary>
        /// Cleared by any user zoom event and set again by AddNoomfence.
        /// </summary>
        private bool autoZoomEnabled = true;

        private List<NoomFenceListItem> fencesInScene = new List<NoomFenceListItem>();

        private void Awake()
        {
            mainCamera = Camera.main;
            
            foreach (ZoomCamBase zoomer in zoomersInScene)
            {
                zoomer.m_EvtZoom.AddListener(OnUserChangedZoomLevel);
            }
        }

        private void OnUserChangedZoomLevel()
        {
            this.autoZoomEnabled = false;
        }

        private void Update()
        {
            if (IsEnabled())
            {
                UpdateLayoutAreaLimits();
                RemoveNullFences();
                fencesCount = fencesInScene.Count;
                SortFencesLeftToRight();
                // The merged-in fence is unregistered as soon as a merge starts, so recomputing
                // now would use one fewer fence and the target's own width instead of the combined
                // one. The gaps would jump mid-animation, so the last value is kept.
                if (!IsAnimatingMerge())
                {
                    gapWidth = CalculateGapWidth();
                }

                DistributeEvenly();
                
                if (autoZoomEnabled)
                {
                    AutoZoomOutToFit();
                }
            }
        }

        public bool IsEnabled()
        {
            return onOffSwitch.IsOn;
        }

        public void AddNoomfence(NoomFence noomfence)
        {
            NoomFenceListItem item = new NoomFenceListItem();
            item.noomFence = noomfence;
            item.noomFenceTransform = noomfence.transform;
            item.noomFenceMergeable = noomfence.gameObject.GetComponent<NoomFenceMergeable>();

            item.noomFenceMergeable.mergeStarts += HandleStartMerge;
            item.noomFenceMergeable.mergeComplete += HandleMergeComplete;

            fencesInScene.Add(item);
            autoZoomEnabled = true;
        }

        public void RemoveNoomfence(NoomFence noomfence)
        {
            NoomFenceMergeable mergeable = noomfence.gameObject.GetComponent<NoomFenceMergeable>();
            mergeable.mergeStarts -= HandleStartMerge;
            mergeable.mergeComplete-= HandleMergeComplete;
            fencesInScene.RemoveAll(x => x.noomFence == noomfence);
        }

        private void UpdateLayoutAreaLimits()
        {
            // With nothing being created, the band starts one unit right of the creator. Otherwise
            // it starts at the right edge of the fence in progress, whose width is scaled by the
            // creator's x scale.
            leftLimit = noomFenceCreator.transform.position.x + 1f;
            if (noomFenceCreator.NoomFenceBeingCreated != null)
            {
                leftLimit = noomFenceCreator.NoomFenceBeingCreated.transform.position.x + (noomFenceCreator.NoomFenceBeingCreated.GetSize().x * noomFenceCreator.transform.localScale.x);
            }
            // Viewport (1,1) is the top-right corner, so this is the world x of the view's right
            // edge.
            rightLimit = mainCamera.ViewportToWorldPoint(Vector3.one).x;
            layoutAreaWidth = rightLimit - leftLimit;
        }

        private void RemoveNullFences()
        {
            fencesInScene.RemoveAll(x => x.noomFence == null);
        }

        private void SortFencesLeftToRight()
        {
            // Later steps rely on this order: the last entry is treated as the rightmost fence,
            // and slots are filled left to right.
            fencesInScene = fencesInScene.OrderBy(x => x.noomFenceTransform.position.x).ToList();
        }

        private float CalculateGapWidth()
        {
            float combinedFencesWidth = 0;
            for (int i = 0; i < fencesCount; i++)
            {
                combinedFencesWidth += fencesInScene[i].noomFence.GetSize().x;
            }
            // The free space is split into fencesCount + 1 equal gaps, one before each fence and
            // one after the last. Example: a width of 20 with fences 3 and 5 wide gives (20 - 8) /
            // 3 = 4. The gap goes negative when the fences are wider than the band.
            return (layoutAreaWidth - combinedFencesWidth) / (fencesCount + 1);
        }

        private void AutoZoomOutToFit()
        {
            if (fencesCount == 0)
            {
                return;
            }
            
            // Stops once the view is fully zoomed out.
            if (mainCamera.orthographicSize >= cameraMinZoom)
            {
                return;
            }
            
            bool noMoreSpaceForNewFences = gapWidth < 2f;
            bool existingFencesAreGoingOffScreen = GetRightmostFenceMaxX() > rightLimit;
            bool zoomIsNecessary = noMoreSpaceForNewFences || existingFencesAreGoingOffScreen;
            
            if (zoomIsNecessary)
            {
                // The size grows by cameraLerpZoomSpeed per second. At 10 and 0.02 s per frame,
                // that is 0.2 per frame until the fences fit or the clamp is reached.
                mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize + (cameraLerpZoomSpeed * Time.deltaTime), cameraMaxZoom, cameraMinZoom); 
            }
        }

        private float GetRightmostFenceMaxX()
        {
            // The caller has already returned on zero fences, so the index is valid.
            float position = fencesInScene[fencesCount - 1].noomFenceTransform.position.x;
            float boundingBoxXWidth = fencesInScene[fencesCount - 1].noomFence.GetSize().x;
            // A merge target reserves the combined width, so the off-screen check counts the fence
            // it is absorbing.
            if (fencesInScene[fencesCount - 1].animatingMergeTarget)
            {
                boundingBoxXWidth = fencesInScene[fencesCount - 1].combinedMergeWidth;
            }

            return position + boundingBoxXWidth;
        }

        private bool IsAnimatingMerge()
        {
            for (int i = 0; i < fencesCount; i++)
            {
                if (fencesInScene[i].animatingMergeTarget)
                {
                    return true;
                }
            }

            return false;
        }
        
        private void DistributeEvenly()
        {
            float yPosition = noomFenceCreator.transform.position.y + 2f;
            float xPosition = leftLimit + gapWidth;
            // Each fence sits half a unit right of its slot's left edge. The same offset is
            // subtracted when a merge target holds its place, so the cursor resumes from that
            // target's slot.
            float originAdjustment = 0.5f;
            for (int i = 0; i < fencesCount; i++)
            {
                float boundingBoxXWidth = fencesInScene[i].noomFence.GetSize().x;
                if (fencesInScene[i].animatingMergeTarget)
                {
                    boundingBoxXWidth = fencesInScene[i].combinedMergeWidth;
                    xPosition = fencesInScene[i].noomFenceTransform.position.x - originAdjustment;
                }
                else
                {
                    Vector3 target = new Vector3(xPosition + originAdjustment, yPosition, fencesInScene[i].noomFenceTransform.position.z);
                    // Moves a fraction of the remaining distance each frame. At lerpSpeed 10 and
                    // 60 fps, that is about a sixth, so fences ease in rather than snap.
                    fencesInScene[i].noomFenceTransform.position = Vector3.Lerp(fencesInScene[i].noomFenceTransform.position, target,
                        Time.deltaTime * lerpSpeed);
                }

                // Advances the cursor to the next slot, whether or not this fence was moved.
                xPosition += boundingBoxXWidth;
                xPosition += gapWidth;
            }
        }

        private void HandleStartMerge(NoomFenceMergeable targetFence, NoomFenceMergeable mergedInFence)
        {
            // The event can come from a fence that is no longer registered, in which case nothing
            // changes.
            NoomFenceListItem fenceBeingMerged = fencesInScene.SingleOrDefault(x => x.noomFenceMergeable == mergedInFence);
            if (fenceBeingMerged == null)
            {
                return;
            }
            NoomFenceListItem mergeTarget = fencesInScene.SingleOrDefault(x => x.noomFenceMergeable == targetFence);
            mergeTarget.animatingMergeTarget = true;
            mergeTarget.combinedMergeWidth = mergeTarget.noomFence.GetSize().x + fenceBeingMerged.noomFence.GetSize().x;
            // Unregistering also unsubscribes the merged-in fence's events and shrinks the list,
            // which the frozen gap in Update accounts for.
            RemoveNoomfence(fenceBeingMerged.noomFence);
        }

        private void HandleMergeComplete(NoomFenceMergeable targetFence)
        {
            NoomFenceListItem mergeTarget = fencesInScene.SingleOrDefault(x => x.noomFenceMergeable == targetFence);
            // Returns the target to normal layout, and lets gap recalculation resume once no other
            // merge is animating.
            mergeTarget.animatingMergeTarget = false;
        }

        private void OnDestroy()
        {
            foreach (ZoomCamBase zoomer in zoomersInScene)
            {
                // Zoomers may be destroyed first during scene teardown.
                if (zoomer != null)
                {
                    zoomer.m_EvtZoom.RemoveListener(OnUserChangedZoomLevel);
                }
            }
        }

        /// <summary>
        /// Caches each fence's components and holds its merge animation state.
        /// </summary>
        private class NoomFenceListItem
        {
            public NoomFence noomFence;
            public NoomFenceMergeable noomFenceMergeable;
            public Transform noomFenceTransform;
            public bool animatingMergeTarget = false;
            public float combinedMergeWidth = 0f;
        }
    }
}
