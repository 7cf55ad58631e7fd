/*
 * Cycles a set of RectTransforms through the anchor positions they started in, moving every item
 * one slot forward per cycle. Awake records those anchors as slots, each cycle starts one easing
 * coroutine per item, and the cycle repeats after duration plus pause while loop is set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


namespace TalreLin.Views.Spinners
{
    public class Spinner : MonoBehaviour
    {
        [SerializeField] float duration = 0.5f;
        [SerializeField] bool loop = true;
        [SerializeField] float pause = 0.1f;


        [SerializeField] List<RectTransform> items;
        [SerializeField] AnimationCurve ease;

        private readonly List<Vector2> anchorsMax = new List<Vector2>(4);
        private readonly List<Vector2> anchorsMin = new List<Vector2>(4);
        private int iteration;
        private Coroutine coroutine;

        private void Awake()
        {
            foreach(var item in items)
            {                
                anchorsMax.Add(item.anchorMax);
                anchorsMin.Add(item.anchorMin);
            }
        }

        private void OnEnable()
        {
            StartCoroutine(PlayCoroutine());
        }

        private void OnDisable()
        {
            // Also stops item animations mid-way; iteration is kept, and after re-enabling each
            // item eases from its current anchors, since AnimateItem reads them as its origin.
            StopAllCoroutines();
        }

        private IEnumerator PlayCoroutine()
        {
            for(int i = 0; i < items.Count; i++)
            {
                // With 4 items at iteration 0, item 0 moves to slot 1 and item 3 to slot 0; at
                // iteration 1, item 0 moves to slot 2.
                StartCoroutine(AnimateItem(items[i], (i + iteration + 1) % items.Count));
            }
            iteration = (iteration + 1) % items.Count;

            yield return new WaitForSeconds(duration + pause);

            if(loop)
            {
                StartCoroutine(PlayCoroutine());
            }
        }

        private IEnumerator AnimateItem(RectTransform item, int index)
        {
            float elapsed = 0;
            float progression = 0;

            var originAnchorMax = item.anchorMax;
            var targetAnchorMax = anchorsMax[index];
            var originAnchorMin = item.anchorMin;
            var targetAnchorMin = anchorsMin[index];

            // Ends once elapsed reaches duration, because Clamp01 then returns exactly 1.
            while (progression != 1)
            {
                elapsed += Time.deltaTime;
                progression = Mathf.Clamp01(elapsed / duration);
                var easedProgression = ease.Evaluate(progression);
                
                item.anchorMin = Vector2.Lerp(originAnchorMin, targetAnchorMin, easedProgression);
                item.anchorMax = Vector2.Lerp(originAnchorMax, targetAnchorMax, easedProgression);
                yield return null;
            }
        }

    }
}
