/*
 * Builds frame-driven animations as enumerators meant to run as Unity coroutines. Each method
 * advances an elapsed time by Time.deltaTime and clamps it to the duration. It then asks
 * Core.Math.Interpolation.Interpolate for the eased value at that time, writes the value to a
 * transform, renderer, image, text mesh, canvas group or audio source, and yields so the next step
 * happens on the next frame. Most of the object-bound methods test their target with Unity's bool
 * conversion before starting and after each yield, and stop quietly once it has been destroyed.
 * Several methods build on others: some Scale and Move overloads and the ease-pair Bounce yield
 * nested enumerators, while RotatetY, RotatetZ, Delay and Callback step an inner enumerator by
 * hand and forward its Current.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core;
using VALROVIA.Core.Math;
using Ease = VALROVIA.Core.Math.Ease;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Stateless holder of static coroutine builders; nothing here keeps data between calls, so
    /// each returned enumerator owns its own elapsed time and must be started by the caller.
    /// </summary>
    public class NumberLineAnimationUtils
    {
        /// <summary>
        /// Eases a plain float from from to to without touching any object; each value goes to the
        /// optional callback and is also yielded, so a caller can consume it either way. With a
        /// duration of 0 or less the loop never runs and nothing is reported.
        /// </summary>
        public static IEnumerator Lerp(float from, float to, float duration, Ease ease, Action<float> _loopCallback = null)
        {
            var elapsed = 0F;
            var value = from;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // Clamping makes the last step land exactly on duration, which also ends the loop:
                // duration 1 with frames of 0.3 s gives elapsed 0.3, 0.6, 0.9 and then 1.0, four
                // steps in all.
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                var distance = to - from;
                value = Core.Math.Interpolation.Interpolate (from, from + distance, elapsed, duration, ease);
                // The callback runs before the yield, so it sees each value in the same frame it
                // is computed.
                _loopCallback?.Invoke(value);
                yield return value;
            }
        }

        /// <summary>
        /// The arithmetic is done in float, so the callback receives a float widened back to double
        /// and carries float precision, e.g. a value of 123456789.0 arrives as 123456792.
        /// </summary>
        public static IEnumerator Lerp(double from, double to, float duration, Ease ease, Action<double> _loopCallback = null)
        {
            var elapsed = 0F;
            var value = (float)from;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                var distance = (float)(to - from);
                value = Core.Math.Interpolation.Interpolate ((float)from, (float)from + distance, elapsed, duration, ease);
                _loopCallback?.Invoke(value);
                yield return value;
            }
        }

        /// <summary>
        /// Jitters the world position around the position captured at the start, picking a new
        /// random offset between -magnitude and magnitude on x and y each frame, and on z only when
        /// zShake is set; each offset is taken from the origin, not from the previous frame, so the
        /// shake never drifts.
        /// </summary>
        public static IEnumerator Shake(Transform transform, float duration, float magnitude, bool zShake = false, bool respectOrigin = true, Action endCallback = null)
        {
            var elapsed = .0F;
            var origin = transform.position;
            var pos = origin;

            while (elapsed < duration)
            {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0.0f, duration);
                pos.Set(
                    origin.x + UnityEngine.Random.Range(-magnitude, magnitude),
                    origin.y + UnityEngine.Random.Range(-magnitude, magnitude),
                    origin.z + (zShake ? UnityEngine.Random.Range(-magnitude, magnitude) : 0F));
                transform.position = pos;
                yield return null;
            }

            // Without respectOrigin the object stays at the last random offset.
            if(respectOrigin) transform.position = origin;

            // The callback runs after any restore, so it sees the final resting position.
            endCallback?.Invoke();
        }

        /// <summary>
        /// Pulses a uniform scale as a sine wave around the starting x scale for as long as
        /// whileCondition returns true; the condition is checked before every frame, so a false
        /// first check means no change at all. Speed multiplies the sine's argument, so one full
        /// pulse takes 2π / speed seconds, e.g. 2 s for a speed of π.
        /// </summary>
        public static IEnumerator Bounce(Transform transform, float amplitude, float speed, Func<bool> whileCondition, bool respectOriginalScale = false)
        {

            // Only the x component is read; y and z are overwritten with the same value from the
            // first frame on.
            var originalScale = transform.localScale.x;

            var newValue = .0f;
            var elapsed = .0f;

	        Vector3 newScale = new Vector3();

	        while(whileCondition())
	        {
		        elapsed += Time.deltaTime;

		        // Example: an original scale of 1 with amplitude 0.2 swings between 0.8 and 1.2.
		        newValue = originalScale + (Mathf.Sin(elapsed * speed) * amplitude);

                newScale.Set(newValue, newValue, newValue);
		        transform.localScale = newScale;

                yield return null;
	        }

            // Eases back to the original scale with SmoothStep instead of snapping when the pulse
            // stops.
            if(respectOriginalScale)
            {
                var elapsedBack = .0f;

                var t = .0f;

                var scaleBeforeOriginal = transform.localScale.x;

                // The length takes the scale already reached into account to make a smooth scale back to the original scale
                while(elapsedBack < 1 * (transform.localScale.x / (originalScale + amplitude)))
                {
                    elapsedBack += Time.deltaTime;

                    // Dividing by 0.4 makes the transition itself take 0.4 s, whatever the loop's
                    // bound is.
                    t = Mathf.Clamp(elapsedBack / .4f, 0f, 1f);

                    newValue = Mathf.SmoothStep(scaleBeforeOriginal, originalScale, t);
                    newScale.Set(newValue, newValue, newValue);

                    transform.localScale = newScale;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Alternates two Scale runs of half the duration each, from to to with _easeIn and then
        /// back with _easeOut, while whileCondition is true. Unity's coroutine runner finishes each
        /// yielded enumerator before continuing, so the condition is only checked between full
        /// cycles and a cycle in progress always completes.
        /// </summary>
        public static IEnumerator Bounce(Transform transform, float _from, float _to, float duration, Ease _easeIn, Ease _easeOut, Func<bool> whileCondition)
        {
	        while(whileCondition())
	        {
                yield return NumberLineAnimationUtils.Scale (transform, _from, _to, duration * 0.5F, _easeIn);
                yield return NumberLineAnimationUtils.Scale (transform, _to, _from, duration * 0.5F, _easeOut);
	        }
        }
        
        /// <summary>
        /// Sets alpha to from immediately, activates an inactive object when fading towards a
        /// visible alpha, eases alpha over duration and then writes the exact to value; only alpha
        /// changes, and the other color channels keep their values.
        /// </summary>
        public static IEnumerator Fade(SpriteRenderer renderer, float from, float to, float duration, Ease equation = 0, bool deactivateOnInvisible = false)
	    {
            // The bool cast is Unity's destroyed-object test, so it also stops for a destroyed
            // component that is not yet null in C#.
            if (!(bool)renderer || !(bool)renderer.gameObject)
			    yield break; // stop, when dummy is not available
		    
		    var color = renderer.color;
   
		    color.a = from;
		    renderer.color = color;
   
		    // Activation happens only for a target alpha above 0, so a fade-in shows a hidden
		    // object while a fade-out never re-enables one.
		    if (renderer.gameObject.activeInHierarchy == false && (to > 0F))
			    renderer.gameObject.SetActive(true);
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    color.a = Core.Math.Interpolation.Interpolate (from, to, elapsed, duration, equation);
			    renderer.color = color;
   
			    yield return color.a;
   
			    if (!((bool)renderer))
				    yield break; // stop, because we got destroyed while wait
		    }
		    // Writing to after the loop guarantees the end value even when duration is 0 or less
		    // and the loop is skipped.
		    color.a = to;
		    renderer.color = color;
		    // Deactivation needs an exact 0 target; a fade to 0.01 leaves the object active.
		    if (to == 0F && deactivateOnInvisible)
			    renderer.gameObject.SetActive(false);
	    }

        /// <summary>
        /// Same steps as the SpriteRenderer fade, applied to a UI Image's color.
        /// </summary>
        public static IEnumerator Fade(Image image, float from, float to, float duration, Ease equation = 0, bool deactivateOnInvisible = false)
	    {
            if (!(bool)image || !(bool)image.gameObject)
			    yield break; // stop, when dummy is not available
		    
		    var color = image.color;
   
		    color.a = from;
		    image.color = color;
   
		    if (image.gameObject.activeInHierarchy == false && (to > 0F))
			    image.gameObject.SetActive(true);
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    color.a = Core.Math.Interpolation.Interpolate (from, to, elapsed, duration, equation);
			    image.color = color;
   
			    yield return color.a;
   
			    if (!((bool)image))
				    yield break; // stop, because we got destroyed while wait
		    }
		    color.a = to;
		    image.color = color;
		    if (to == 0F && deactivateOnInvisible)
			    image.gameObject.SetActive(false);
	    }

        /// <summary>
        /// Same steps again, applied to a TextMesh color.
        /// </summary>
        public static IEnumerator Fade(TextMesh textMesh, float from, float to, float duration, Ease equation = 0, bool deactivateOnInvisible = false)
	    {
            if (!(bool)textMesh || !(bool)textMesh.gameObject)
			    yield break; // stop, when dummy is not available
		    
		    var color = textMesh.color;
   
		    color.a = from;
		    textMesh.color = color;
   
		    if (textMesh.gameObject.activeInHierarchy == false && (to > 0F))
			    textMesh.gameObject.SetActive(true);
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    color.a = Core.Math.Interpolation.Interpolate (from, to, elapsed, duration, equation);
			    textMesh.color = color;
   
			    yield return color.a;
   
			    if (!((bool)textMesh))
				    yield break; // stop, because we got destroyed while wait
		    }
		    color.a = to;
		    textMesh.color = color;
		    if (to == 0F && deactivateOnInvisible)
			    textMesh.gameObject.SetActive(false);
	    }

        /// <summary>
        /// Fades the group's alpha, which Unity applies to everything under the group; the last
        /// value written is the one interpolated at elapsed equal to duration.
        /// </summary>
        public static IEnumerator Fade(CanvasGroup canvasGroup, float from, float to, float duration, Ease equation = 0, bool deactivateOnInvisible = false)
	    {
            if (!(bool)canvasGroup || !(bool)canvasGroup.gameObject)
			    yield break; // stop, when dummy is not available
		    
		    canvasGroup.alpha = from;
   
		    if (canvasGroup.gameObject.activeInHierarchy == false && (to > 0F))
			    canvasGroup.gameObject.SetActive(true);
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    canvasGroup.alpha = Core.Math.Interpolation.Interpolate (from, to, elapsed, duration, equation);
   
			    yield return canvasGroup.alpha;
   
			    if (!((bool)canvasGroup))
				    yield break; // stop, because we got destroyed while wait
		    }

		    if (to == 0F && deactivateOnInvisible)
			    canvasGroup.gameObject.SetActive(false);
	    }

        /// <summary>
        /// Fades AudioSource.volume. Both ends are first clamped to 0–1, the volume range, so a
        /// from of 1.5 behaves as 1. The volume is not set before the first frame, so the first
        /// write already uses one frame's elapsed time.
        /// </summary>
        public static IEnumerator Fade(AudioSource audio, float from, float to, float duration, Ease equation = 0)
	    {
            if (!(bool)audio || !(bool)audio.gameObject)
		        yield break; // stop, when dummy is not available

            from = Mathf.Clamp(from, 0F, 1F);
            to = Mathf.Clamp(to, 0F, 1F);
   
            var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    audio.volume = Core.Math.Interpolation.Interpolate (from, to, elapsed, duration, equation);
   
			    yield return audio.volume;
   
			    if (!((bool)audio))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Blends the whole color, alpha included, with Color.Lerp at the linear fraction elapsed /
        /// duration; the division only runs inside the loop, where duration is above 0, and the
        /// final frame uses fraction 1, which yields to.
        /// </summary>
        public static IEnumerator ChangeColor(SpriteRenderer renderer, Color from, Color to, float duration, Ease equation = 0)
	    {
            if (!(bool)renderer || !(bool)renderer.gameObject)
			    yield break; // stop, when dummy is not available
		    
		    var color = renderer.color;
   
		    color = from;
		    renderer.color = color;
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    color = Color.Lerp(from, to, Mathf.Clamp(elapsed/duration, 0f, 1f));
			    renderer.color = color;
   
			    yield return color;
   
			    if (!((bool)renderer))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Moves all three axes with the same ease by handing off to the three-ease overload as a
        /// nested coroutine.
        /// </summary>
        public static IEnumerator Move(Transform transform, Vector3 from, Vector3 to, float duration, Ease equation, bool global = false)
	    {
            yield return Move(transform, from, to, duration, equation, equation, equation, global);
        }


         /// <summary>
         /// Steps Interpolate by hand instead of nesting it, so each eased angle can be passed to
         /// AppUtils.SetYRot before being yielded. The type test guards the unboxing cast, and
         /// yielding the boxed float makes each step last one frame.
         /// </summary>
         public static IEnumerator RotatetY(Transform transform, float from, float to, float duration, Ease equation)
	    {
            var iteratorRotate = Interpolate(from, to, duration, equation);

            while(iteratorRotate.MoveNext())
            {
                if(iteratorRotate.Current != null && iteratorRotate.Current is float)
                    AppUtils.SetYRot(transform.gameObject, (float)iteratorRotate.Current);

                yield return iteratorRotate.Current;
            }
        }

        /// <summary>
        /// Same as RotatetY, passing each value to AppUtils.SetZRot with its extra argument set to
        /// true.
        /// </summary>
        public static IEnumerator RotatetZ(Transform transform, float from, float to, float duration, Ease equation)
	    {
            var iteratorRotate = Interpolate(from, to, duration, equation);

            while(iteratorRotate.MoveNext())
            {
                if(iteratorRotate.Current != null && iteratorRotate.Current is float)
                    AppUtils.SetZRot(transform.gameObject, (float)iteratorRotate.Current, true);

                yield return iteratorRotate.Current;
            }
        }

        /// <summary>
        /// Places the transform at from right away, then eases each axis with its own curve,
        /// writing to the world position when global is set and to the local position otherwise.
        /// </summary>
        public static IEnumerator Move(Transform transform, Vector3 from, Vector3 to, float duration, Ease easeX, Ease easeY, Ease easeZ, bool global = false)
	    {
            if (!(bool)transform)
			    yield break; // stop, because we got destroyed while wait
		    
		    Vector3 newPos = Vector3.zero;

            newPos.z = from.z;

		    var elapsed = .0F;

            if (global)
                transform.position = from;
            else
                transform.localPosition = from;

		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);
                
			    newPos.x = Core.Math.Interpolation.Interpolate (from.x, to.x, elapsed, duration, easeX);
			    newPos.y = Core.Math.Interpolation.Interpolate (from.y, to.y, elapsed, duration, easeY);
			    newPos.z = Core.Math.Interpolation.Interpolate (from.z, to.z, elapsed, duration, easeZ);

                if (global)
                    transform.position = newPos;
                else
			        transform.localPosition = newPos;
   
			    // Unity treats the yielded boxed Vector3 as a one-frame wait; a caller stepping
			    // the enumerator by hand can also read the position from it.
			    yield return newPos;
   
			    if (!((bool)transform))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Yields eased positions without applying them. It needs no object, so there is no
        /// destroyed check, and a caller must read Current itself.
        /// </summary>
        public static IEnumerator Interpolate(Vector3 from, Vector3 to, float duration, Ease ease)
	    {
		    Vector3 newPos = Vector3.zero;
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);

			    newPos.x = Core.Math.Interpolation.Interpolate (from.x, to.x, elapsed, duration, ease);
			    newPos.y = Core.Math.Interpolation.Interpolate (from.y, to.y, elapsed, duration, ease);
			    newPos.z = Core.Math.Interpolation.Interpolate (from.z, to.z, elapsed, duration, ease);
			    
			    yield return newPos;
		    }
	    }

        /// <summary>
        /// Float version stepped by the rotation helpers; with a duration of 0 or less it yields
        /// nothing, so those rotations then leave the angle unchanged.
        /// </summary>
        public static IEnumerator Interpolate(float from, float to, float duration, Ease ease)
	    {
		    var value = from;
   
		    var elapsed = .0F;
   
		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);

			    value = Core.Math.Interpolation.Interpolate (from, to, elapsed, duration, ease);

			    yield return value;
		    }
	    }

        /// <summary>
        /// Single-ease shortcut that nests the three-ease Scale.
        /// </summary>
        public static IEnumerator Scale(Transform transform, float from, float to, float duration, Ease ease)
	    {
            yield return Scale(transform, from, to, duration, ease, ease, ease);
        }
         /// <summary>
         /// Animates only localScale.x; the scale is re-read every frame, so y and z keep any
         /// change made elsewhere during the animation.
         /// </summary>
         public static IEnumerator ScaleX(Transform transform, float from, float to, float duration, Ease ease)
	    {
		    if (!(bool)transform)
			    yield break; // stop, when dummy is not available
		    
		    var elapsed = .0F;
            var originalScale = from;
		    var targetScale = to;
		    var newScale = new Vector3();
   
		    while(elapsed < duration)
		    {
			    newScale = transform.localScale;

                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0F, duration);

                var change = (targetScale - originalScale);
			    newScale.x = Core.Math.Interpolation.Interpolate (originalScale, originalScale + change, elapsed, duration, ease);

			    transform.localScale = newScale;

			    yield return null;
   
			    if (!((bool)transform))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Same as ScaleX, for the y axis.
        /// </summary>
        public static IEnumerator ScaleY(Transform transform, float from, float to, float duration, Ease ease)
	    {
		    if (!(bool)transform)
			    yield break; // stop, when dummy is not available
		    
		    var elapsed = .0F;

            var originalScale = from;
		    var targetScale = to;
		    var newScale = new Vector3();
   
		    while(elapsed < duration)
		    {
			    newScale = transform.localScale;
   
			    elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0F, duration);

                var change = (targetScale - originalScale);
			    newScale.y = Core.Math.Interpolation.Interpolate (originalScale, originalScale + change, elapsed, duration, ease);
			    
			    transform.localScale = newScale;

			    yield return null;
   
                if (!(bool)transform)
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Same as ScaleX, for the z axis.
        /// </summary>
        public static IEnumerator ScaleZ(Transform transform, float from, float to, float duration, Ease ease)
	    {
		    if (!(bool)transform)
			    yield break; // stop, when dummy is not available
		    
		    var elapsed = .0F;
			
            var originalScale = from;
		    var targetScale = to;
		    var newScale = new Vector3();
   
		    while(elapsed < duration)
		    {
			    newScale = transform.localScale;
   
			    elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0F, duration);

                var change = (targetScale - originalScale);
			    newScale.z = Core.Math.Interpolation.Interpolate (originalScale, originalScale + change, elapsed, duration, ease);
			    
			    transform.localScale = newScale;

			    yield return null;
   
                if (!(bool)transform)
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Takes a uniform scale from from to to, each axis eased by its own curve, and writes all
        /// three axes every frame, replacing any change made elsewhere.
        /// </summary>
        public static IEnumerator Scale(Transform transform, float from, float to, float duration, Ease easeX = 0, Ease easeY = 0, Ease easeZ = 0)
	    {
		    if (!(bool)transform)
			    yield break; // stop, when dummy is not available
		    
		    var elapsed = .0F;

		    var originalScale = new Vector3(from, from, from);
		    var targetScale = new Vector3(to, to, to);
		    var newScale = new Vector3();

		    while(elapsed < duration)
		    {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0F, duration);

                var changeX = (targetScale.x - originalScale.x);
			    newScale.x = Core.Math.Interpolation.Interpolate (originalScale.x, originalScale.x+ changeX, elapsed, duration, easeX);

                var changeY = (targetScale.y - originalScale.y);
                newScale.y = Core.Math.Interpolation.Interpolate (originalScale.y, originalScale.y + changeY, elapsed, duration, easeY);

                var changeZ = (targetScale.z - originalScale.z);
                newScale.z = Core.Math.Interpolation.Interpolate (originalScale.z, originalScale.z + changeZ, elapsed, duration, easeZ);

                transform.localScale = newScale;

			    yield return null;

			    if (!((bool)transform))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Same as the three-ease Scale after an optional wait; a delay of 0 or less skips the
        /// wait, so the first step happens in the starting frame.
        /// </summary>
        public static IEnumerator Scale(float delay, Transform transform, float from, float to, float duration, Ease easeX = 0, Ease easeY = 0, Ease easeZ = 0)
	    {
		    if (!(bool)transform)
			    yield break; // stop, when dummy is not available
		    
            if (delay > 0F)
                yield return new WaitForSeconds(delay);

            // The object may have been destroyed during the wait, so it is tested again.
            if (!(bool)transform)
                yield break; // stop, when dummy is not available

            var elapsed = .0F;

		    var originalScale = new Vector3(from, from, from);
		    var targetScale = new Vector3(to, to, to);
		    var newScale = new Vector3();

		    while(elapsed < duration)
		    {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0F, duration);

                var changeX = (targetScale.x - originalScale.x);
			    newScale.x = Core.Math.Interpolation.Interpolate (originalScale.x, originalScale.x+ changeX, elapsed, duration, easeX);

                var changeY = (targetScale.y - originalScale.y);
                newScale.y = Core.Math.Interpolation.Interpolate (originalScale.y, originalScale.y + changeY, elapsed, duration, easeY);

                var changeZ = (targetScale.z - originalScale.z);
                newScale.z = Core.Math.Interpolation.Interpolate (originalScale.z, originalScale.z + changeZ, elapsed, duration, easeZ);

                transform.localScale = newScale;

			    yield return null;

			    if (!((bool)transform))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

 
        /// <summary>
        /// Per-axis start and end scales with one shared ease.
        /// </summary>
        public static IEnumerator Scale(Transform transform, Vector3 from, Vector3 to, float duration, Ease ease)
	    {
            if (!(bool)transform)
			    yield break; // stop, when dummy is not available
		    
		    var elapsed = .0F;

            var originalScale = from;
		    var targetScale = to;
		    var newScale = new Vector3();

		    while(elapsed < duration)
		    {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0F, duration);

			    newScale.x = Core.Math.Interpolation.Interpolate (originalScale.x, targetScale.x, elapsed, duration, ease);
			    newScale.y = Core.Math.Interpolation.Interpolate (originalScale.y, targetScale.y, elapsed, duration, ease);
			    newScale.z = Core.Math.Interpolation.Interpolate (originalScale.z, targetScale.z, elapsed, duration, ease);

                transform.localScale = newScale;

			    yield return newScale;

			    if (!((bool)transform))
				    yield break; // stop, because we got destroyed while wait
		    }
	    }

         /// <summary>
         /// Scales several transforms in lockstep. Unity's == null also matches destroyed objects,
         /// so such an entry at the start cancels the whole animation before anything changes, and
         /// one destroyed after any frame stops the rest at their current scale. An empty array
         /// still runs the timer and yields values.
         /// </summary>
         public static IEnumerator Scale(float from, float to, float duration, Ease ease, params Transform[] transforms)
	    {
		    for(int i = 0, length = transforms.Length; i < length; i++)
			    if (transforms[i] == null)
				    yield break; // stop, when dummy is not available
		    
		    var elapsed = .0F;

            var originalScale = Vector3.one * from;
		    var targetScale = Vector3.one * to;
		    var newScale = new Vector3();                    

		    while(elapsed < duration)
		    {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0F, duration);

			    newScale.x = Core.Math.Interpolation.Interpolate (originalScale.x, targetScale.x, elapsed, duration, ease);
			    newScale.y = Core.Math.Interpolation.Interpolate (originalScale.y, targetScale.y, elapsed, duration, ease);
			    newScale.z = Core.Math.Interpolation.Interpolate (originalScale.z, targetScale.z, elapsed, duration, ease);

                // Every transform gets the same value, computed once per frame.
                for(int i = 0, length = transforms.Length; i < length; i++)
				    transforms[i].localScale = newScale;

			    yield return newScale;

			    for(int i = 0, length = transforms.Length; i < length; i++)
				    if (transforms[i] == null)
					    yield break; // stop, because we got destroyed while wait
		    }
	    }

        /// <summary>
        /// Waits delay seconds, then steps routine by hand; forwarding each Current lets Unity
        /// still honour the routine's own yields, such as nested enumerators or WaitForSeconds.
        /// </summary>
        public static IEnumerator Delay (float delay, IEnumerator routine)
	    {
		    yield return new WaitForSeconds(delay);
		    while(routine.MoveNext())
			    yield return routine.Current;
	    }

        /// <summary>
        /// Runs routine to its end and then calls callback with param; the callback also runs when
        /// routine stops early through yield break.
        /// </summary>
        public static IEnumerator Callback<T>(IEnumerator routine, T param, Action<T> callback)
	    {
		    while(routine.MoveNext())
			    yield return routine.Current;
		    
		    callback(param);
	    }
    }
}
