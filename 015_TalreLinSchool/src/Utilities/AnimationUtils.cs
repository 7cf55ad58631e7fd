/*
 * Supplies frame-by-frame tween coroutines for Unity objects, each an iterator meant to run under
 * StartCoroutine. Each one advances an elapsed time by Time.deltaTime once per frame and clamps it
 * to the duration, so the final frame is evaluated exactly at the end. It then writes the value
 * into a transform, color, alpha, volume or callback. Most numeric tweens pass from, to, elapsed,
 * duration and an Ease to Interpolation.Interpolate, while color blends use Color.Lerp. Several
 * overloads only forward to a fuller one, and the two-phase Bounce chains Scale coroutines by
 * yielding them. Many tweens recheck their target after each yield, so a destroyed object ends the
 * coroutine.
 */
using System.Collections;
using VALROVIA.Core.Math;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TalreLin.School.Utilities
{
    /// <summary>
    /// Holds no state: every tween keeps its progress in locals of its own iterator, so several can
    /// run at once, even on one target, and the last write in a frame wins.
    /// </summary>
    public static class AnimationUtils
    {
        /* Lerps a float value between two for a duration and optionally applying an ease 
         * pros: The value is sent to the callback, making it simpler to use for things like animation or sound crossfades.
         */
        public static IEnumerator Lerp(float from, float to, float duration, Ease ease, Action<float> _loopCallback = null)
        {
            // With duration 1 and a steady deltaTime of 0.3, elapsed goes 0.3, 0.6, 0.9, then 1.2
            // clamped to 1.0, so the callback sees four values and the last is computed at the
            // full duration. A duration of zero or less skips the loop, so the callback is never
            // called.
            float elapsed = 0.0f;
            float result = from;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                // Clamping keeps Interpolate from ever receiving an elapsed larger than duration,
                // and the loop condition then ends the loop after this step.
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);
			
                float diff = to - from;
			
                // from + diff is just to; the value is recomputed from the fixed endpoints every
                // frame rather than accumulated, so uneven frame times cannot make it drift.
                result = Interpolation.Interpolate(from, from + diff, elapsed, duration, ease);

                if (_loopCallback != null)
                    _loopCallback(result);

                // Yielding the boxed float instead of null still makes Unity resume next frame,
                // and a caller stepping the enumerator by hand can read the value through Current.
                yield return result;

            }

        }

        /* Lerps a color value between two for a duration.
         */
        public static IEnumerator LerpColor(Color from, Color to, float duration, Ease ease, Action<Color> _loopCallback = null)
        {
            float elapsed = 0.0f;
            Color result = from;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                // Color.Lerp blends all four channels, alpha included, linearly: at elapsed 0.25
                // of a 1-second duration the result is a quarter of the way from from to to.
                result = Color.Lerp(from, to, Mathf.Clamp(elapsed / duration, 0, 1));

                if (_loopCallback != null)
                    _loopCallback(result);

                yield return result;

            }

        }

        /// <summary>
        /// Jitters a transform around the world position it had when the coroutine started, picking
        /// a fresh random offset each frame rather than accumulating. The object therefore never
        /// strays more than magnitude from origin on any axis. Moves made by other code during the
        /// shake are overwritten. With respectOrigin it snaps back to the captured origin
        /// afterwards, and endCallback runs last whether or not that snap happens.
        /// </summary>
        public static IEnumerator Shake(Transform transform, float duration, float magnitude, bool zShake = false, bool respectOrigin = true, Action endCallback = null)
        {

            float elapsed = 0.0f;

            Vector3 origin = transform.position;
            Vector3 pos = origin;

            while (elapsed < duration)
            {

                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0, duration);

                // Each axis gets an independent offset from Random.Range(-magnitude, magnitude); z
                // only moves when zShake is set, so objects otherwise keep their depth.
                pos.Set(origin.x + UnityEngine.Random.Range(-magnitude, magnitude), origin.y + UnityEngine.Random.Range(-magnitude, magnitude), origin.z + (zShake ? UnityEngine.Random.Range(-magnitude, magnitude) : 0.0f));
                transform.position = pos;

                yield return null;

            }

            if (respectOrigin)
                transform.position = origin;

            if (endCallback != null)
                endCallback();

        }

        /// <summary>
        /// Pulses a transform's uniform scale around its starting x scale on a sine wave while
        /// whileCondition returns true, checked before every frame. The condition alone decides the
        /// length, so it must eventually return false or the coroutine runs until stopped. Any
        /// differing y or z scale is replaced by the uniform value.
        /// </summary>
        public static IEnumerator Bounce(Transform transform, float amplitude, float speed, Func<bool> whileCondition, bool respectOriginalScale = false)
        {

            float originalScale = transform.localScale.x;
            float result = 0.0f;

            float elapsed = 0.0f;

            Vector3 scale = new Vector3();

            while (whileCondition())
            {

                elapsed += Time.deltaTime;

                // With originalScale 1, amplitude 0.2 and speed 2π, the scale swings between 0.8
                // and 1.2 once per second; speed is in radians per second of elapsed time.
                result = originalScale + Mathf.Sin(elapsed * speed) * amplitude;

                scale.Set(result, result, result);

                transform.localScale = scale;

                yield return null;
            }

            if (respectOriginalScale)
            {
                float elapsedBack = 0.0f;
                float t = 0;

                // The return starts from wherever the sine left the scale when the condition
                // turned false.
                float scaleBeforeOriginal = transform.localScale.x;

                // The loop bound is localScale.x / (originalScale + amplitude) seconds, re-read
                // each frame from the changing scale. Example: originalScale 1, amplitude 0.1,
                // stopped at 1.1. The bound starts at 1 second, and the scale reaches 1 after 0.4
                // seconds. The bound then falls to about 0.91, and later frames keep writing
                // originalScale until elapsedBack passes it.
                while (elapsedBack < 1f * (transform.localScale.x / (originalScale + amplitude)))
                {
                    elapsedBack += Time.deltaTime;
                    // t saturates at 1 after 0.4 seconds, after which SmoothStep keeps returning
                    // originalScale exactly.
                    t = Mathf.Clamp(elapsedBack / 0.4f, 0f, 1f);
                    result = Mathf.SmoothStep(scaleBeforeOriginal, originalScale, t);
                    scale.Set(result, result, result);
                    transform.localScale = scale;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Alternates a scale tween out to _to and back to _from, each half lasting half the
        /// duration, repeating while whileCondition holds. The condition is read only before each
        /// full out-and-back cycle, so a started cycle runs to its end before it is checked again.
        /// </summary>
        public static IEnumerator Bounce(Transform transform, float _from, float _to, float duration, Ease _easeIn, Ease _easeOut, Func<bool> whileCondition)
        {
            while (whileCondition())
            {
                // Yielding a nested IEnumerator inside a Unity coroutine runs it to completion
                // before the next line; this five-argument call binds to the Scale overload that
                // applies _easeIn to all three axes.
                yield return Scale(transform, _from, _to, duration * 0.5f, _easeIn);
                yield return Scale(transform, _to, _from, duration * 0.5f, _easeOut);
            }
        }

        /* Moves a transform from a specified position to another during a duration
		 */
        public static IEnumerator Move(Transform transform, Vector3 from, Vector3 to, float duration, Ease ease, bool global = false)
        {
            // Uses one ease for both x and y; z is always linear in the full overload.
            yield return Move(transform, from, to, duration, ease, ease, global);
        }

        /* Moves a transform from a specified position to another during a duration
		 */
        public static IEnumerator Move(Transform transform, Vector3 from, Vector3 to, float duration, Ease easeX, Ease easeY, bool global = false)
        {

            // Jumps the transform to from, then tweens x with easeX, y with easeY and z linearly
            // toward to. It writes the world position when global is set and the local position
            // otherwise. A missing transform ends the coroutine here, and the same check runs
            // after each frame.
            if (!transform)
                yield break;

            Vector3 result = Vector3.zero;

            //keep z value
            result.z = from.z;

            float elapsed = 0.0f;

            // Writing from before the first frame shows the start position immediately, even
            // though the first interpolated step comes one frame later.
            if (global)
                transform.position = from;
            else
                transform.localPosition = from;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffX = to.x - from.x;
                result.x = Interpolation.Interpolate(from.x, from.x + diffX, elapsed, duration, easeX);

                float diffY = to.y - from.y;
                result.y = Interpolation.Interpolate(from.y, from.y + diffY, elapsed, duration, easeY);

                float diffZ = to.z - from.z;
                result.z = Interpolation.Interpolate(from.z, from.z + diffZ, elapsed, duration, Ease.Linear);

                if (global)
                    transform.position = result;
                else
                    transform.localPosition = result;

                yield return null;

                // Unity's bool conversion is false for a destroyed object, so destroying the
                // target mid-tween ends the coroutine instead of failing on the next write.
                if (!transform)
                    yield break;

            }

        }

        /* Moves a transform from a specified position to another during a duration
		 * using anchor points for a RectTransform.
		 */
        public static IEnumerator LerpRectAnchor(RectTransform transform, Vector2 _anchorMin, Vector2 _anchorMax, float duration, Ease ease)
        {

            // Unlike Move, the start values are the anchors the RectTransform has when the
            // coroutine begins, and all four anchor components share one ease. Anchors are
            // fractions of the parent rect. For example, moving anchorMin.x from 0 to 0.5 over 1
            // second slides that edge to the middle of the parent.
            if (!transform)
                yield break;

            // Captured once; re-reading the anchors each frame would feed the previous frame's
            // result back in as the start and bend the ease.
            Vector2 startAnchorMin = transform.anchorMin;
            Vector2 startAnchorMax = transform.anchorMax;

            Vector2 resultMin = transform.anchorMin;
            Vector2 resultMax = transform.anchorMax;

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffX = _anchorMin.x - startAnchorMin.x;
                resultMin.x = Interpolation.Interpolate(startAnchorMin.x, startAnchorMin.x + diffX, elapsed, duration, ease);

                float diffY = _anchorMin.y - startAnchorMin.y;
                resultMin.y = Interpolation.Interpolate(startAnchorMin.y, startAnchorMin.y + diffY, elapsed, duration, ease);

                float diffX2 = _anchorMax.x - startAnchorMax.x;
                resultMax.x = Interpolation.Interpolate(startAnchorMax.x, startAnchorMax.x + diffX2, elapsed, duration, ease);

                float diffY2 = _anchorMax.y - startAnchorMax.y;
                resultMax.y = Interpolation.Interpolate(startAnchorMax.y, startAnchorMax.y + diffY2, elapsed, duration, ease);

                transform.anchorMin = resultMin;
                transform.anchorMax = resultMax;

                yield return null;

                if (!transform)
                    yield break;

            }

        }

        /* Moves a transform from a specified position to another during a duration, with delay
		 */
        public static IEnumerator Move(float delay, Transform transform, Vector3 from, Vector3 to, float duration, Ease easeX, Ease easeY, bool destroy = false, bool activate = true)
        {

            // Waits delay seconds and optionally activates the object. It then tweens x and y in
            // local space while z stays at from.z. With destroy set, it removes the GameObject
            // once the tween completes.
            if (!transform)
                yield break;

            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the coroutine here;
            // the transform may be destroyed during the wait, hence the second check.
            yield return new WaitForSeconds(delay);

            if (!transform || !transform.gameObject)
                yield break;

            if (activate)
            {
                // SetActive(true) only sets this object's own flag; if a parent is inactive,
                // activeInHierarchy stays false and the object stays hidden.
                if (!transform.gameObject.activeInHierarchy)
                    transform.gameObject.SetActive(true);
            }

            float elapsed = 0.0f;

            transform.localPosition = from;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffX = to.x - from.x;
                float resultX = Interpolation.Interpolate(from.x, from.x + diffX, elapsed, duration, easeX);

                float diffY = to.y - from.y;
                float resultY = Interpolation.Interpolate(from.y, from.y + diffY, elapsed, duration, easeY);

                // z is held at from.z rather than tweened toward to.z.
                float result_z = from.z;

                transform.localPosition = new Vector3(resultX, resultY, result_z);

                yield return null;

                if (!transform)
                    yield break;

            }

            // Reached only when the loop ran to its end; an early exit on a destroyed transform
            // skips this block.
            if (destroy)
            {
                if (transform)
                    GameObject.Destroy(transform.gameObject);
            }

        }

        /* Fades a Image object from one alpha to another during a duration
		 */
        public static IEnumerator Fade(Image renderer, float from, float to, float duration, Ease ease = Ease.Linear, bool deactivateOnInvisible = false)
        {

            // Sets the alpha to from immediately, keeping the color's RGB, then tweens alpha
            // toward to and finally writes to exactly. The object is switched on only when fading
            // toward some visibility (to > 0). It is switched off at the end only when to is
            // exactly 0 and deactivateOnInvisible is set.
            if (!renderer || !renderer.gameObject)
                yield break;

            Color result = renderer.color;
            result.a = from;
            renderer.color = result;

            if (!renderer.gameObject.activeInHierarchy && to > 0f)
                renderer.gameObject.SetActive(true);

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diff = to - from;
                result.a = Interpolation.Interpolate(from, from + diff, elapsed, duration, ease);
                renderer.color = result;

                yield return null;

                if (!renderer)
                    yield break;

            }

            // The final write pins alpha to exactly to, and with a duration of zero or less it is
            // applied at once since the loop never ran; a renderer destroyed mid-fade leaves
            // before this.
            result.a = to;
            renderer.color = result;

            //deactivate if faded out
            if (to == 0f & deactivateOnInvisible)
                renderer.gameObject.SetActive(false);

        }
        /* Fades a SpriteRenderer from one alpha to another during a duration
		 */
        public static IEnumerator Fade(SpriteRenderer renderer, float from, float to, float duration, Ease ease = Ease.Linear, bool deactivateOnInvisible = false)
        {

            // Same sequence as the Image overload, applied to a SpriteRenderer's color.
            if (!renderer || !renderer.gameObject)
                yield break;

            Color result = renderer.color;
            result.a = from;
            renderer.color = result;

            if (!renderer.gameObject.activeInHierarchy && to > 0f)
                renderer.gameObject.SetActive(true);

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diff = to - from;
                result.a = Interpolation.Interpolate(from, from + diff, elapsed, duration, ease);
                renderer.color = result;

                yield return null;

                if (!renderer)
                    yield break;

            }

            result.a = to;
            renderer.color = result;

            //deactivate if faded out
            if (to == 0.0f & deactivateOnInvisible)
                renderer.gameObject.SetActive(false);

        }

        /* Fades a text mesh from one alpha to another during a duration
		 */
        public static IEnumerator Fade(TextMesh textMesh, float from, float to, float duration, Ease ease = Ease.Linear, bool deactivateOnInvisible = false)
        {

            // Same sequence again for a TextMesh color.
            if (!textMesh || !textMesh.gameObject)
                yield break;

            Color result = textMesh.color;
            result.a = from;
            textMesh.color = result;

            if (!textMesh.gameObject.activeInHierarchy && to > 0f)
                textMesh.gameObject.SetActive(true);

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diff = to - from;
                result.a = Interpolation.Interpolate(from, from + diff, elapsed, duration, ease);
                textMesh.color = result;

                yield return null;

                if (!textMesh)
                    yield break;

            }

            result.a = to;
            textMesh.color = result;

            //deactivate if faded out
            if (to == 0.0f & deactivateOnInvisible)
                textMesh.gameObject.SetActive(false);


        }

        /* Fades a canvas from one alpha to another during a duration
		 */
        public static IEnumerator Fade(CanvasGroup canvasGroup, float from, float to, float duration, Ease ease = Ease.Linear, bool deactivateOnInvisible = false)
        {

            // CanvasGroup alpha is multiplied into every child graphic; the == null checks use
            // Unity's overloaded equality, so a destroyed group also counts as null.
            if (canvasGroup == null || canvasGroup.gameObject == null)
                yield break;

            canvasGroup.alpha = from;

            if (!canvasGroup.gameObject.activeInHierarchy && to > 0f)
                canvasGroup.gameObject.SetActive(true);

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diff = to - from;
                canvasGroup.alpha = Interpolation.Interpolate(from, from + diff, elapsed, duration, ease);

                yield return null;

                if (!canvasGroup)
                    yield break;

            }

            // As in the other fades, this pins alpha to to, and a duration of zero or less applies
            // it at once.
            canvasGroup.alpha = to;

            //deactivate if faded out
            if (to == 0.0f & deactivateOnInvisible)
                canvasGroup.gameObject.SetActive(false);

        }

        /*  Fades a audio from one normalize volume to another during a duration
		 */
        public static IEnumerator Fade(AudioSource audio, float from, float to, float duration, Ease ease = Ease.Linear)
        {

            // Unlike the visual fades, volume is neither set to from first nor snapped to to
            // afterwards. The first write happens one frame in, and the last is the clamped step
            // at elapsed equal to duration. Playback is neither started nor stopped here.
            if (audio == null || audio.gameObject == null)
                yield break;

            // Both endpoints are clamped to the 0 to 1 volume range, so a request from 0 to 2
            // becomes 0 to 1.
            from = Mathf.Clamp(from, 0f, 1f);
            to = Mathf.Clamp(to, 0f, 1f);

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diff = to - from;
                audio.volume = Interpolation.Interpolate(from, from + diff, elapsed, duration, ease);

                yield return null;

                if (!audio)
                    yield break;

            }

        }

        /// <summary>
        /// Snaps the sprite to from, then blends linearly toward to with Color.Lerp, alpha
        /// included; there is no extra final write, so the last color is the step computed at
        /// elapsed equal to duration.
        /// </summary>
        public static IEnumerator ChangeColor(SpriteRenderer renderer, Color from, Color to, float duration, Ease ease = Ease.Linear)
        {

            if (!renderer || !renderer.gameObject)
                yield break;

            Color result = renderer.color;
            result = from;
            renderer.color = result;

            float elapsed = 0.0f;

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                result = Color.Lerp(from, to, Mathf.Clamp(elapsed / duration, 0f, 1f));

                renderer.color = result;

                yield return null;

                if (!renderer)
                    yield break;

            }

        }

        /// <summary>
        /// Forwards to the extension overload with one ease on all three axes; a call with exactly
        /// five arguments binds here rather than there.
        /// </summary>
        public static IEnumerator Scale(Transform transform, float from, float to, float duration, Ease ease)
        {
            yield return Scale(transform, from, to, duration, ease, ease, ease);
        }

        /// <summary>
        /// Reads localScale fresh each frame and replaces only x, so y and z keep whatever other
        /// code or a concurrent ScaleY or ScaleZ sets; single-axis tweens can thus run together
        /// with different durations or eases.
        /// </summary>
        public static IEnumerator ScaleX(Transform transform, float from, float to, float duration, Ease ease)
        {
            if (!transform)
                yield break;

            float elapsed = 0.0f;

            float originalScale = from;
            float targetScale = to;

            Vector3 newScale = new Vector3();

            while (elapsed < duration)
            {
                newScale = transform.localScale;

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffX = targetScale - originalScale;
                newScale.x = Interpolation.Interpolate(originalScale, originalScale + diffX, elapsed, duration, ease);

                transform.localScale = newScale;

                yield return null;

                if (!transform)
                    yield break;
            }
        }

        /// <summary>
        /// As ScaleX, but only y is replaced.
        /// </summary>
        public static IEnumerator ScaleY(Transform transform, float from, float to, float duration, Ease ease)
        {
            if (!transform)
                yield break;

            float elapsed = 0.0f;

            float originalScale = from;
            float targetScale = to;

            Vector3 newScale = new Vector3();

            while (elapsed < duration)
            {
                newScale = transform.localScale;

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffY = targetScale - originalScale;
                newScale.y = Interpolation.Interpolate(originalScale, originalScale + diffY, elapsed, duration, ease);

                transform.localScale = newScale;

                yield return null;

                if (!transform)
                    yield break;
            }
        }

        /// <summary>
        /// As ScaleX, but only z is replaced.
        /// </summary>
        public static IEnumerator ScaleZ(Transform transform, float from, float to, float duration, Ease ease)
        {
            if (!transform)
                yield break;

            float elapsed = 0.0f;

            float originalScale = from;
            float targetScale = to;

            Vector3 newScale = new Vector3();

            while (elapsed < duration)
            {
                newScale = transform.localScale;

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffZ = targetScale - originalScale;
                newScale.z = Interpolation.Interpolate(originalScale, originalScale + diffZ, elapsed, duration, ease);

                transform.localScale = newScale;

                yield return null;

                if (!transform)
                    yield break;
            }
        }

        /*  Moves a transform from a specified scale to another during a duration
		 *  with defined ease for x, y and z.
		 */
        public static IEnumerator Scale(this Transform transform, float from, float to, float duration, Ease easeX = Ease.Linear, Ease easeY = Ease.Linear, Ease easeZ = Ease.Linear)
        {

            // Declared as an extension, so it can be called as transform.Scale(...). All three
            // axes start at from and end at to, each with its own ease. The whole localScale is
            // overwritten every frame, so a non-uniform starting scale is replaced on the first
            // step.
            if (!transform)
                yield break;

            float elapsed = 0.0f;

            Vector3 originalScale = new Vector3(from, from, from);
            Vector3 targetScale = new Vector3(to, to, to);

            Vector3 newScale = new Vector3();

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffx = targetScale.x - originalScale.x;
                newScale.x = Interpolation.Interpolate(originalScale.x, originalScale.x + diffx, elapsed, duration, easeX);

                float diffY = targetScale.y - originalScale.y;
                newScale.y = Interpolation.Interpolate(originalScale.y, originalScale.y + diffY, elapsed, duration, easeY);

                float diffZ = targetScale.z - originalScale.z;
                newScale.z = Interpolation.Interpolate(originalScale.z, originalScale.z + diffZ, elapsed, duration, easeZ);

                transform.localScale = newScale;

                yield return null;

                if (!transform)
                    yield break;

            }


        }

        /*  Moves a transform from a specified scale to another during a duration
		 *  and delay with defined ease for x, y and z.
		 */
        public static IEnumerator Scale(float delay, Transform transform, float from, float to, float duration, Ease easeX = Ease.Linear, Ease easeY = Ease.Linear, Ease easeZ = Ease.Linear)
        {

            // The wait is skipped for a delay of zero or less, so the tween starts that frame;
            // otherwise the transform is checked again after WaitForSeconds since it may have been
            // destroyed meanwhile.
            if (!transform)
                yield break;

            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            if (!transform)
                yield break;

            float elapsed = 0.0f;

            Vector3 originalScale = new Vector3(from, from, from);
            Vector3 targetScale = new Vector3(to, to, to);

            Vector3 newScale = new Vector3();

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffx = targetScale.x - originalScale.x;
                newScale.x = Interpolation.Interpolate(originalScale.x, originalScale.x + diffx, elapsed, duration, easeX);

                float diffY = targetScale.y - originalScale.y;
                newScale.y = Interpolation.Interpolate(originalScale.y, originalScale.y + diffY, elapsed, duration, easeY);

                float diffZ = targetScale.z - originalScale.z;
                newScale.z = Interpolation.Interpolate(originalScale.z, originalScale.z + diffZ, elapsed, duration, easeZ);

                transform.localScale = newScale;

                yield return null;

                if (!transform)
                    yield break;

            }


        }

        /*  Moves a list of transforms from a specified scale to another during a duration.
		 */
        public static IEnumerator Scale(float from, float to, float duration, Ease ease, params Transform[] transforms)
        {

            // If any element is null or destroyed, nothing is scaled. The same check after every
            // frame stops the whole group when one member goes away. An empty array still runs for
            // the full duration without touching anything, and a null array throws on Length.
            for (int i = 0, n = transforms.Length; i < n; i++)
                if (transforms[i] == null)
                    yield break;

            float elapsed = 0.0f;

            Vector3 originalScale = Vector3.one * from;
            Vector3 targetScale = Vector3.one * to;

            Vector3 newScale = new Vector3();

            while (elapsed < duration)
            {

                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0.0f, duration);

                float diffx = targetScale.x - originalScale.x;
                newScale.x = Interpolation.Interpolate(originalScale.x, originalScale.x + diffx, elapsed, duration, ease);

                float diffY = targetScale.y - originalScale.y;
                newScale.y = Interpolation.Interpolate(originalScale.y, originalScale.y + diffY, elapsed, duration, ease);

                float diffZ = targetScale.z - originalScale.z;
                newScale.z = Interpolation.Interpolate(originalScale.z, originalScale.z + diffZ, elapsed, duration, ease);

                // Every transform receives the same vector, so all members stay in step whatever
                // scale they started at.
                for (int i = 0, n = transforms.Length; i < n; i++)
                    transforms[i].localScale = newScale;

                // Yielding the Vector3 instead of null still resumes next frame, and a manual
                // iterator can read the current scale from Current.
                yield return newScale;

                for (int i = 0, n = transforms.Length; i < n; i++)
                    if (transforms[i] == null)
                        yield break;

            }

        }

    } //AnimationUtils class


}
