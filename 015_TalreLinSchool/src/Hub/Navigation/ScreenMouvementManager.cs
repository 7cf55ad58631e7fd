/*
 * Plays screen-navigation animations as a chain of coroutines: panel slides, a coloured circle
 * zoom, and full-screen fades through the `Fader` effect. `DoTransitions` validates its arguments,
 * fires `BeginNavigation` and the init callback, then calls `DoTransitionsRec`. That method starts
 * the first step through `DoOneSimpleTransition` and passes a continuation which, when the step's
 * coroutine ends, runs an in-between callback and recurses on the remaining steps. When the list
 * is empty, the chain clears `currentTransition`, resets `m_lengthRedux` and fires `EndNavigation`
 * and then the finish callback. `m_lengthRedux` is shared by every animation and shortens each
 * one's duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TalreLin.School.Hub.Navigation
{
	public class NavigationAnimationManager : MonoBehaviour
	{
		public delegate void Callback();

		public enum TransitionType
		{
			/// <summary>
			/// The values are distinct bits, but the transition code matches only exact single
			/// values. A combined flag, or `None`, starts no animation.
			/// </summary>
			None = 0,
			SlideToLeft = 1,
			SlideToRight = 1 << 1,
			SlideToUp = 1 << 2,
			SlideToDown = 1 << 3,

			ZoomIn = 1 << 5,
			ZoomOut = 1 << 6,

			FadeOut = 1 << 7,
			FadeIn = 1 << 8,
		};

		[Header("Transition Params")]
		[SerializeField]
		private AnimationCurve transitionSlideLeftRightCurve;
		[SerializeField]
		private float transitionSlideLeftRightTime;
		[SerializeField]
		private AnimationCurve transitionSlideUpDownCurve;
		[SerializeField]
		private float transitionSlideUpDownTime;
		[SerializeField]
		private AnimationCurve circleExpentionCurve;
		[SerializeField]
		private float circleExpentionTime;
		[SerializeField]
		private AnimationCurve circleShrinkCurve;
		[SerializeField]
		private float circleShrinkTime;
		[SerializeField]
		private AnimationCurve fadeOutCurve;
		[SerializeField]
		private float fadeOutTime;
		[SerializeField]
		private AnimationCurve fadeInCurve;
		[SerializeField]
		private float fadeInTime;

		[Header("Other Params")]
		[SerializeField]
		private RectTransform canvasRectTransform;
		[SerializeField]
		private GameObject circleFallOffPrefab;
		[SerializeField]
		private Fader faderPostEffect;

		private Callback LastOnFinishedCallback;
		private Coroutine currentTransition;

		private GameObject circle;

		/// <summary>
		/// Subtracted from every animation length. For example, a 0.5 s slide with 0.2 here lasts
		/// 0.3 s. When it reaches or exceeds the length, the animation jumps straight to its end
		/// state after one frame.
		/// </summary>
		private float m_lengthRedux;

		public event Callback BeginNavigation;
		public event Callback EndNavigation;

		public bool Animating { get => currentTransition != null; }

		private void Start()
		{
			// Only one circle is created, and every zoom reuses it. It stays hidden between zooms.
			circle = GameObject.Instantiate(circleFallOffPrefab, Vector3.zero, Quaternion.identity);
			var circleTransform = circle.transform as RectTransform;
			circleTransform.SetParent(canvasRectTransform);
			circleTransform.localPosition = Vector3.zero;
			circleTransform.localScale = Vector3.one;
			circle.SetActive(false);
		}

		public void SetLengthRedux(float _lengthRedux)
		{
			m_lengthRedux = _lengthRedux;
		}

		/// <summary>
		/// Coroutines are stopped only when a tracked transition exists, and `StopAllCoroutines`
		/// also stops steps added with `AddToCurrentTransition`. `EndNavigation` is not fired here.
		/// The end callback, if requested, is whichever callback was stored most recently, even
		/// when nothing was running.
		/// </summary>
		public void AbortTransition(bool callEndCallback = false)
		{
			if (currentTransition != null)
			{
				currentTransition = null;
				StopAllCoroutines();
			}
			if (callEndCallback && LastOnFinishedCallback != null)
			{
				LastOnFinishedCallback();
			}
		}

		public void DoTransitions(
			TransitionType[] _transitions,
			RectTransform _panelFrom = null,
			RectTransform _panelTo = null,
			Color _color = default(Color),
			Vector2 _centerOrNewSize = default(Vector2),
			Callback _InitTransition = null,
			Callback[] _InBetweenTransitions = null,
			Callback _OnFinishedTransition = null,
			float _bias = 0,
			float _waitingTime = 0)
		{
			// Check parameters
			if (_transitions == null || _transitions.Length == 0)
			{
				throw new NavigationAnimationException("Cannot transition with no transition pattern.");
			}
			if (_InBetweenTransitions != null) {
				// A single callback is reused between every pair of steps. With n steps, n-1
				// callbacks are consumed in order instead.
				if(_InBetweenTransitions.Length != 1 &&
					_InBetweenTransitions.Length != _transitions.Length - 1)
				{
					throw new NavigationAnimationException("_InBetweenTransition length is not null (nothing to do), nor 1 (same for each case) nor _transitions.Length-1 (different thing each times)");
				}
			}
			// All checks run before `BeginNavigation`, so a rejected call fires no event and
			// changes no state.
			if(currentTransition != null)
			{
				throw new NavigationAnimationException("Previous transition animation are still occuring !");
			}

			if (BeginNavigation != null)
			{
				BeginNavigation();
			}

			LastOnFinishedCallback = _OnFinishedTransition;
			
			if (_InitTransition != null)
			{
				_InitTransition();
			}

			
			DoTransitionsRec(
				_transitions,
				_panelFrom,
				_panelTo,
				_color,
				_centerOrNewSize,
				_waitingTime,
				_InBetweenTransitions,
				_bias,
				true);
		}

		// AddToCurrentTransition can only be called if a Transition is already occuring
		public void AddToCurrentTransition(
			TransitionType[] _transitions,
			RectTransform _panelFrom = null,
			RectTransform _panelTo = null,
			Color _color = default(Color),
			Vector2 _centerOrNewSize = default(Vector2),
			float _bias = 0,
			float _waitingTime = 0)
		{
			// Check parameters
			if (_transitions == null || _transitions.Length == 0)
			{
				throw new NavigationAnimationException("Cannot transition with no transition pattern.");
			}

			// Passing false leaves `currentTransition` tracking the main chain. As a result, these
			// steps neither change `Animating` nor fire the end events.
			DoTransitionsRec(
				_transitions,
				_panelFrom,
				_panelTo,
				_color,
				_centerOrNewSize,
				_waitingTime,
				null,
				_bias,
				false);
		}

		private void DoTransitionsRec(
			TransitionType[] _transitions,
			RectTransform _panelFrom,
			RectTransform _panelTo,
			Color _color,
			Vector2 _centerCircle,
			float _waitingTime,
			Callback[] _InBetweenTransitions,
			float _bias,
			bool _eraseTransition)
		{
			// An empty list ends the chain. Only the main chain, where `_eraseTransition` is true,
			// resets the redux and fires the events.
			if (_transitions.Length == 0)
			{
				if (!_eraseTransition)
				{
					return;
				}
				m_lengthRedux = 0;
				if (_eraseTransition)
				{
					currentTransition = null;
				}
				 
				if (EndNavigation != null)
				{
					EndNavigation();
				}
				// Called last, so a transition that the callback starts is not ended here.
				if (LastOnFinishedCallback != null)
				{
					LastOnFinishedCallback();
				}
				return;
			}
			// The continuation runs from inside the finishing coroutine, so each step starts only
			// after the previous one has completed.
			DoOneSimpleTransition(_transitions[0], _panelFrom, _panelTo, _color, _centerCircle, _waitingTime, 
				() => {
					// in Between Transition
					if(_transitions.Length > 1)
					{
						// The `ref` updates the array captured by this lambda. For example, with 3
						// steps and callbacks [a, b], `a` runs after step 1, leaving [b], and `b`
						// runs after step 2.
						LaunchInbetweenDelegate(ref _InBetweenTransitions);
					}

					// Loop
					DoTransitionsRec(_transitions.Skip(1).ToArray(), _panelFrom, _panelTo, _color, _centerCircle, _waitingTime, _InBetweenTransitions, _bias, _eraseTransition);
					return;
				},
				_bias, _eraseTransition);
		}
		
		// Register _InBetweenTransitions on the first and do the rest
		private void LaunchInbetweenDelegate(ref Callback[] _InBetweenTransitions)
		{
			if(_InBetweenTransitions != null)
			{
				if(_InBetweenTransitions.Length != 0 && _InBetweenTransitions[0] != null)
				{
					_InBetweenTransitions[0]();
				}

				// Rec to loop between
				if(_InBetweenTransitions.Length > 1)
				{
					// A one-element array is kept rather than emptied, which is how a single
					// callback gets reused for every gap.
					_InBetweenTransitions = _InBetweenTransitions.Skip(1).ToArray();
				}
			}
		}

		private void DoOneSimpleTransition(
			TransitionType _transition,
			RectTransform _panelFrom,
			RectTransform _panelTo,
			Color _color,
			Vector2 _centerOrSize,
			float _waitingTime,
			Callback _InternalOnFinished,
			float _bias,
			bool _eraseTransition)
		{
			// Check Arguments
			switch (_transition)
			{
				case TransitionType.SlideToDown:
				case TransitionType.SlideToLeft:
				case TransitionType.SlideToRight:
				case TransitionType.SlideToUp:
					if (_panelFrom == null || _panelTo == null)
					{
						throw new ArgumentException("Wrong argument used for the slide transition.");
					}
					break;
				case TransitionType.ZoomOut:
				case TransitionType.ZoomIn:
					// `default(Color)` is transparent black, so that exact colour is rejected for
					// zooms and fades.
					if (_color == default(Color))
					{
						throw new ArgumentException("Wrong argument used for the zoom transition.");
					}
					break;
				case TransitionType.FadeOut:
				case TransitionType.FadeIn:
					if (_color == default(Color))
					{
						throw new ArgumentException("Wrong argument used for the fade transition.");
					}
					break;
			}
			Coroutine internalRec = null;
			switch (_transition)
			{
				case TransitionType.SlideToDown:
					// The incoming panel is placed one parent height plus `_bias` below the old
					// one. The slide then moves both panels by the same amount, so the old panel
					// leaves through the top.
					_panelTo.anchoredPosition = _panelFrom.anchoredPosition + new Vector2(0, -((_panelFrom.parent as RectTransform).rect.height + _bias));
					// The offset centres the new panel where the old one was when the sizes
					// differ. For example, panels 200 and 100 high give an offset of 50.
					internalRec = StartCoroutine(Slide(_panelFrom, _panelTo, _InternalOnFinished, transitionSlideUpDownCurve, (_panelTo.rect.size - _panelFrom.rect.size) * 0.5f + new Vector2(0, _bias), transitionSlideUpDownTime));
					break;
				case TransitionType.SlideToUp:
					_panelTo.anchoredPosition = _panelFrom.anchoredPosition + new Vector2(0, ((_panelFrom.parent as RectTransform).rect.height + _bias));
					internalRec = StartCoroutine(Slide(_panelFrom, _panelTo, _InternalOnFinished, transitionSlideUpDownCurve, (_panelTo.rect.size - _panelFrom.rect.size) * 0.5f + new Vector2(0, -_bias), transitionSlideUpDownTime));
					break;
				case TransitionType.SlideToLeft:
					// For example, with a parent 800 wide and no bias, the new panel starts 800
					// units left of the old one. Both panels then move 800 units to the right.
					_panelTo.anchoredPosition = _panelFrom.anchoredPosition + new Vector2(-((_panelFrom.parent as RectTransform).rect.width + _bias), 0);
					internalRec = StartCoroutine(Slide(_panelFrom, _panelTo, _InternalOnFinished, transitionSlideLeftRightCurve, (_panelTo.rect.size - _panelFrom.rect.size) * 0.5f + new Vector2(_bias, 0), transitionSlideLeftRightTime));
					break;
				case TransitionType.SlideToRight:
					_panelTo.anchoredPosition = _panelFrom.anchoredPosition + new Vector2((_panelFrom.parent as RectTransform).rect.width + _bias, 0);
					internalRec = StartCoroutine(Slide(_panelFrom, _panelTo, _InternalOnFinished, transitionSlideLeftRightCurve, (_panelTo.rect.size - _panelFrom.rect.size) * 0.5f + new Vector2(_bias, 0), transitionSlideLeftRightTime));
					break;
				case TransitionType.ZoomIn:
					internalRec = StartCoroutine(ZoomTransition(_centerOrSize, _color, _InternalOnFinished, true));
					break;
				case TransitionType.ZoomOut:
					internalRec = StartCoroutine(ZoomTransition(_centerOrSize, _color, _InternalOnFinished, false));
					break;
				case TransitionType.FadeIn:
					internalRec = StartCoroutine(FadeTransition(_color, _InternalOnFinished, true));
					break;
				case TransitionType.FadeOut:
					internalRec = StartCoroutine(FadeTransition(_color, _InternalOnFinished, false));
					break;
			}

			// Each coroutine first yields before finishing, so this assignment always happens
			// before its continuation can start the next step or clear the field.
			if(_eraseTransition)
			{
				currentTransition = internalRec;
			}
		}


		private IEnumerator Slide(RectTransform _oldPanel, RectTransform _newPanel, NavigationAnimationManager.Callback _internalCallback, AnimationCurve _curve, Vector3 _decal, float length)
		{
			// From :
			Vector3 fromNew = _newPanel.localPosition;
			Vector3 fromOld = _oldPanel.localPosition;

			// To : 
			Vector3 toNew = fromOld + _decal;
			// The old panel is given the same displacement as the new one, so the two move side by
			// side.
			Vector3 toOld = fromOld + toNew - fromNew;

			// Length :
			float animationLength = length - m_lengthRedux;
			float t0 = Time.time;

			yield return new WaitForEndOfFrame();
			for (float t = Time.time; t - t0 < animationLength; t = Time.time)
			{
				float proportionMove = _curve.Evaluate((t - t0) / animationLength);

				// `LerpUnclamped` lets curve values outside 0–1 produce overshoot.
				_newPanel.localPosition = Vector3.LerpUnclamped(fromNew, toNew, proportionMove);
				_oldPanel.localPosition = Vector3.LerpUnclamped(fromOld, toOld, proportionMove);

				yield return new WaitForEndOfFrame();
			}
			_newPanel.localPosition = toNew;
			_oldPanel.localPosition = toOld;

			// The continuation, which may start the next step or end the whole navigation, runs
			// before the old panel is moved back.
			_internalCallback();

			// This restores the old panel to its starting local position.
			_oldPanel.localPosition = fromOld;
		}

		// Zoom in : Make a screen circle of _color centered on the point _center
		private IEnumerator ZoomTransition(Vector2 _center, Color _color, Callback _internalCallback, bool _isZoomIn)
		{
			float maxRadius = Screen.width / 20;

			//Circle init
			Vector3 position;
			// Converts the screen point `_center` to a world position on the canvas plane, as seen
			// through `Camera.main`.
			RectTransformUtility.ScreenPointToWorldPointInRectangle(canvasRectTransform, _center, Camera.main, out position);
			circle.transform.position = position;
			circle.transform.localScale = Vector3.zero;
			circle.GetComponent<Image>().color = _color;
			circle.SetActive(true);

			var circleRT = circle.transform as RectTransform;
			circleRT.SetParent(canvasRectTransform);
			circleRT.SetZ(0);

			var animLength = 0.0f;
			var curve = default(AnimationCurve);

			// Screen init
			if(_isZoomIn)
			{
				circleRT.localScale = Vector3.zero;

				animLength = circleExpentionTime - m_lengthRedux;
				curve = circleExpentionCurve;
			}
			else
			{
				circleRT.localScale = new Vector3(maxRadius, maxRadius, 1);

				animLength = circleShrinkTime - m_lengthRedux;
				curve = circleShrinkCurve;

				// At the start of a zoom-out, the fader is cleared while the full-size circle
				// still covers the screen.
				faderPostEffect.intensity = 0;
			}

			// Length of expansion :
			float t0 = Time.time;

			yield return new WaitForEndOfFrame();
			for (float t = Time.time; t - t0 < animLength; t = Time.time)
			{
				var step = curve.Evaluate((t - t0) / animLength);

				// Zoom-in and zoom-out share this lerp from 0 to `maxRadius`. The chosen curve's
				// shape alone decides whether the circle grows or shrinks.
				var radius = Mathf.Lerp(0, maxRadius, step);
				circleRT.localScale = new Vector3(radius, radius, 1);

				yield return new WaitForEndOfFrame();
			}

			// Fin zoom
			if(_isZoomIn) {
				circleRT.localScale = new Vector3(maxRadius, maxRadius, 1F);
				// After a zoom-in, the fader holds the colour at full strength, so the screen
				// stays covered once the circle is hidden.
				faderPostEffect.color = _color;
				faderPostEffect.intensity = 1;
			}
			else
			{
				circleRT.localScale = Vector3.zero;
			}
			circle.SetActive(false);
			_internalCallback();
		}

		private IEnumerator FadeTransition(Color _color, NavigationAnimationManager.Callback _internalCallback, bool _isFadeIn)
		{
			// Init Fade
			faderPostEffect.color = _color;

			// Animation for both
			float animationLength;
			var curve = default(AnimationCurve);

			// Init effect :
			if(_isFadeIn)
			{
				faderPostEffect.intensity = 0;
				animationLength = fadeInTime - m_lengthRedux;
				curve = fadeInCurve;
			}
			else
			{
				faderPostEffect.intensity = 1;
				animationLength = fadeOutTime - m_lengthRedux;
				curve = fadeOutCurve;

				circle.SetActive(false);
			}

			// Length of expansion :
			float t0 = Time.time;

			yield return new WaitForEndOfFrame();
			for (float t = Time.time; t - t0 < animationLength; t = Time.time)
			{
				// Do the fade
				faderPostEffect.intensity = curve.Evaluate((t - t0) / animationLength);

				yield return new WaitForEndOfFrame();
			}

			// End effect :
			faderPostEffect.intensity = _isFadeIn ? 1F : 0;

			_internalCallback();
		}

		/// <summary>
		/// Interpolates `sizeDelta` over the circle-expansion time and curve, then sets the exact
		/// size before calling back.
		/// </summary>
		private IEnumerator Resize(RectTransform _toResize, Vector2 _newSize, Callback _internalCallback)
		{
			Vector2 initSize = _toResize.sizeDelta;
			float animLength = circleExpentionTime - m_lengthRedux;
			var curve = circleExpentionCurve;

			// Length of expansion :
			float t0 = Time.time;

			yield return new WaitForEndOfFrame();
			for (float t = Time.time; t - t0 < animLength; t = Time.time)
			{
				var step = curve.Evaluate((t - t0) / animLength);

				_toResize.sizeDelta = Vector2.Lerp(initSize, _newSize, step);

				yield return new WaitForEndOfFrame();
			}
			_toResize.sizeDelta = _newSize;

			_internalCallback();
		}

		/// <summary>
		/// Shifts one element by `_decal` over `length` minus the redux, ending exactly on the
		/// target before the callback runs.
		/// </summary>
		private IEnumerator Move(RectTransform _obj, Callback _internalCallback, AnimationCurve _curve, Vector3 _decal, float length)
		{
			// From :
			Vector3 from = _obj.localPosition;

			// To : 
			Vector3 to = from + _decal;

			// Length :
			float animationLength = length - m_lengthRedux;
			float t0 = Time.time;

			yield return new WaitForEndOfFrame();
			for (float t = Time.time; t - t0 < animationLength; t = Time.time)
			{
				float proportionMove = _curve.Evaluate((t - t0) / animationLength);

				_obj.localPosition = Vector3.LerpUnclamped(from, to, proportionMove);

				yield return new WaitForEndOfFrame();
			}
			_obj.localPosition = to;

			_internalCallback();
		}

		// Wait util a certain time occurs and add it 
		private IEnumerator Wait(float _time, Callback _internalCallback)
		{
			float t0 = Time.time;
			while (Time.time - t0 < _time)
			{
				yield return new WaitForEndOfFrame();
			}

			// Adding the waited time to the redux shortens every later animation in the chain by
			// that amount, until the chain end resets it.
			m_lengthRedux += _time;
			_internalCallback();
		}

		/// <summary>
		/// This returns a coroutine body that the caller must start. The scroll moves linearly and
		/// clamped toward `_toValue`, and a length of 0 or less jumps straight there.
		/// </summary>
		public IEnumerator Scroll(ScrollRect _toScroll, float _toValue, float _length, bool _isVertical, Callback _callback)
		{
			float t0 = Time.time;
			yield return new WaitForEndOfFrame();
			float t = Time.time;
			float fromValue;
			if (_isVertical)
			{
				fromValue = _toScroll.verticalNormalizedPosition;
				for (; t - t0 < _length; t = Time.time)
				{
					_toScroll.verticalNormalizedPosition = Mathf.Lerp(fromValue, _toValue, (t - t0) / _length);
					yield return new WaitForEndOfFrame();
				}
				_toScroll.verticalNormalizedPosition = _toValue;
			}
			else
			{
				fromValue = _toScroll.horizontalNormalizedPosition;
				for (; t - t0 < _length; t = Time.time)
				{
					_toScroll.horizontalNormalizedPosition = Mathf.Lerp(fromValue, _toValue, (t - t0) / _length);
					yield return new WaitForEndOfFrame();
				}
				_toScroll.horizontalNormalizedPosition = _toValue;
			}
			if(_callback != null)
			{
				_callback();
			}
		}
	}

	public class NavigationAnimationException : Exception
	{
		public NavigationAnimationException() : base() { }
		/// <summary>
		/// Each message is prefixed so that navigation errors can be recognised in logs.
		/// </summary>
		public NavigationAnimationException(string message) : base("Cannot do this in NavigationAnimation ! " + message) { }
		public NavigationAnimationException(string message, Exception inner) : base("Cannot do this in NavigationAnimation ! " + message, inner) { }
	}
}
