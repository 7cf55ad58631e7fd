/*
 * Shows an equation line and a result text, with a sprite cache that can cover the result and a
 * background fitted to the equation. Start sizes the cache and applies resultCachedAtStart. Each
 * new result resizes the cache, each new equation refits the background, and a touch toggles the
 * cache.
 */
namespace TalreLin.School.Activities.MultBox_Sandbox
{
    using System.Collections.Generic;

    using UnityEngine;

    public class MultBoxResultDisplayer : Touchable
    {
        [SerializeField] private TextMesh equationText;
        [SerializeField] private TextMesh resultText;
        [SerializeField] private Renderer resultRenderer;
        [SerializeField] private SpriteRenderer cache;
        [SerializeField] private GameObject background;

        [SerializeField] private bool resultCachedAtStart;

        private void Start()
        {
            ResizeCache();
            CacheResult(resultCachedAtStart);
        }

        public void SetEquation(string equation)
        {
            equationText.text = equation;
            RepositionDisplay();
        }

        public void SetResult(string result)
        {
            resultText.text = result;
            ResizeCache();
        }

        /// <summary>
        /// Centres the background on the render bounds of m_Root's renderers other than the cache,
        /// relative to the root, flattened to z 0 and shifted 0.4 left. Its x scale is the
        /// half-width divided by 1.63.
        /// </summary>
        private void RepositionDisplay()
        {
            var collection = new List<GameObject> { cache.gameObject };
            var bounds = m_Root.BoundsRender(true, r => !collection.Contains(r.gameObject));
            var center = bounds.center - m_Root.transform.position;
            center.z = 0;
            center.x -= 0.4f;

            background.transform.localPosition = center;

            var scale = background.transform.localScale;
            scale.x = bounds.extents.x / 1.63f;
            background.transform.localScale = scale;
        }

        /// <summary>
        /// Centres the cache on the result text's bounds, 0.6 to the right, at fixed y 0.1 and z
        /// -0.1. Its width is 1.36 times the text width, so a text 2 units wide gives scale x 2.72.
        /// </summary>
        private void ResizeCache()
        {
            var bounds = resultRenderer.bounds;

            var center = bounds.center - resultRenderer.transform.position;
            center.x += 0.6f;
            center.y = 0.1f;
            center.z = -0.1f;
            cache.transform.localPosition = center;

            var scale = cache.transform.localScale;
            scale.x = bounds.size.x * 1.36f;
            cache.transform.localScale = scale;
        }

        public void CacheResult(bool cached)
        {
            // Returns early when already in the requested state; otherwise the cache is resized
            // before it is shown or hidden.
            if (cache.enabled == cached)
            {
                return;
            }

            ResizeCache();
            cache.enabled = cached;
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            CacheResult(!cache.enabled);
        }
    }
}
