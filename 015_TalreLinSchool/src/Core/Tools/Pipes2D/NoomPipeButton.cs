/*
 * Batches rapid clicks into one creation. Each click raises value, shows the running count in
 * place of the preview image and restarts a countdown. When timeThreshold seconds pass with no
 * further click, a single create event fires with the total. Typed input sets value only while
 * that input's event fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    public class NoomPipeButton : ValuablePipeButton
    {
        [SerializeField] private Image imagePreview;
        [SerializeField] private Text countText;
        
        [SerializeField] private float timeThreshold = 1;

        /// <summary>
        /// Holds the pending countdown so a new click can cancel it; it is null when nothing is
        /// pending.
        /// </summary>
        Coroutine spawnCoroutine;

        protected override void Init()
        {
            base.Init();
            value = 0;
        }

        public override void CreateNumByClick()
        {
            countText.gameObject.SetActive(true);
            value++;
            countText.text = value.ToString();
            imagePreview.gameObject.SetActive(false);

            // Stopping the old countdown makes the delay run from the latest click. With a
            // threshold of 1, three clicks half a second apart fire one event with value 3, one
            // second after the third click.
            if (spawnCoroutine != null)
            {
                StopCoroutine(spawnCoroutine);
            }

            spawnCoroutine = StartCoroutine(SpawnCoroutine());
        }

        public override void CreateNumsByInput(int val)
        {
            // Listeners of the input event can read Value during the base call, so val is stored
            // first and cleared afterwards.
            value = val;
            base.CreateNumsByInput(val);
            value = 0;
        }

        IEnumerator SpawnCoroutine()
        {
            yield return new WaitForSeconds(timeThreshold);
            // The event fires before value is reset, so subscribers still see the accumulated
            // count through Value.
            OnCreateByClick();
            value = 0;
            countText.gameObject.SetActive(false);
            imagePreview.gameObject.SetActive(true);
            spawnCoroutine = null;
        }
    }
}
