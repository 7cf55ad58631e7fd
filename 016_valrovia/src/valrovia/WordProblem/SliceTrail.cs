/*
 * Follows the controller's WorldPoint to aim a spark effect and to delay the start of the trail
 * renderer. Update turns the spark child toward the direction of travel once the point has moved
 * more than 0.5 units. After SetEmit(true), UpdateEmit counts frames so emitting begins on the
 * third. SetEmit(false) stops emitting and resets the count.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    public class SliceTrail : MonoBehaviour
    {
        WordProblemController controller;
        ParticleSystem fxSpark;
        TrailRenderer trailRenderer;

        bool startEmit = false;
        int countBeforeEmit;

        Vector2 oldPos;
        AudioSource myAudio;

        void Awake()
        {
            myAudio = GetComponent<AudioSource>();
            controller = FindObjectOfType<WordProblemController>();
            fxSpark = GetComponentInChildren<ParticleSystem>();
            oldPos = controller.WorldPoint;
            trailRenderer = GetComponent<TrailRenderer>();
            SetEmit(false);
        }

        void Update()
        {
            Vector2 currentPos = controller.WorldPoint;
            // Measured from the last point that passed the threshold, so jitter under 0.5 units
            // leaves the angle unchanged.
            if (Vector3.Distance(currentPos, oldPos) > 0.5f)
            {
                float xSide = currentPos.x - oldPos.x;
                // Atan2 gives the heading in degrees; moving straight up yields 90, which the -20
                // offset turns into 70.
                float zRot = Mathf.Atan2(currentPos.y - oldPos.y, xSide) * 180 / Mathf.PI;
                fxSpark.transform.eulerAngles = new Vector3(0, 0, zRot - 20);
                oldPos = currentPos;
            }

            UpdateEmit();
        }

        public void PlaySpark()
        {
            if (!fxSpark.isPlaying)
                fxSpark.Play();
        }

        public void StopSpark()
        {
            if (fxSpark.isPlaying)
                fxSpark.Stop();
        }

        public void Slice()
        {
            myAudio.Play();
        }

        public void SetEmit(bool start)
        {
            startEmit = start;
            if (startEmit == true)
                return;

            countBeforeEmit = 0;
            trailRenderer.emitting = false;
        }

        public void UpdateEmit()
        {
            if (!startEmit)
                return;

            countBeforeEmit++;
            // Example: after SetEmit(true), the first two calls only count, and the third turns
            // emitting on.
            if (countBeforeEmit > 2)
                trailRenderer.emitting = true;

        }

    }
}
