/*
 * Moves a trail renderer to follow the pointer while the touch state is anything but ClickUp, and
 * stops emission on ClickUp. Emission starts only from the second frame of a drag, after the trail
 * has already moved to the first pointer position, so no streak is drawn from where the trail was
 * left.
 */
using UnityEngine;
using Zenject;
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class TrailSliceSystem : MonoBehaviour
    {
        [SerializeField] private TrailRenderer trailRenderer;
        public TrailRenderer TrailRenderer { get { return trailRenderer; } }
        [Inject] private MultiTouchMgr touchMgr;
        private int countPointInTrail;
        void Start()
        {

        }

        void Update()
        {
            if (touchMgr.CurrentState != MultiTouchMgr.TouchState.ClickUp)
            {
                if (trailRenderer && trailRenderer.gameObject.activeInHierarchy)
                {
                    Vector3 vec = touchMgr.MousePosition();
                    vec = UnityEngine.Camera.main.ScreenToWorldPoint(vec);
                    vec.z = -9;
                    trailRenderer.transform.position = vec;
                    countPointInTrail++;
                    if (countPointInTrail > 1) trailRenderer.emitting = true;
                }
            }
            else
            {
                countPointInTrail = 0;
                // Resetting the counter makes the next drag skip emission on its first frame
                // again.
                trailRenderer.emitting = false;
            }
        }
    }
}
