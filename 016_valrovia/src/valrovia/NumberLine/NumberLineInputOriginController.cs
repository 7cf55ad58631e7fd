/*
 * Pans the number line's origin with drag input and lets it glide after release. The first drag
 * event from the injected inputs tracker records the starting origin and world pointer position.
 * Later drag events set the origin from the world x offset, and the end of the drag starts an
 * eased inertia animation scaled by the last per-event change. Pointer down, a cancelled drag and
 * any pinch event stop the running animation.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.Core.Math;
using Zenject;

namespace VALROVIA.NumberLine
{
	public class NumberLineInputOriginController : MonoBehaviour
	{
		#region Fields
		#region Injections
		[Inject] private INumberLineInputsTracker inputsTracker;
		[Inject] private INumberLineController numberLineController;
		#endregion

		#region Private Fields
		private double originStartValue;
		/// <summary>
		/// Origin change made by the most recent drag event; its sign and size set the glide
		/// distance and duration.
		/// </summary>
		private double deltaIntertia;
		/// <summary>
		/// Set by the first drag event rather than a begin-drag event. It is cleared at drag end or
		/// on a pinch, so the next drag takes a new anchor.
		/// </summary>
		private bool dragInitialized;
		#endregion

		#region Inspector Fields
		public bool isLocked;
		public bool inertiaEnabled = true;
		#endregion
		#endregion

		#region Methods
		#region Unity Methods
		private void Awake()
		{
			inputsTracker.OnNumberLinePointerDown += OnPointerDown;
			inputsTracker.OnNumberLineDrag += OnNumberLineDrag;
			inputsTracker.OnNumberLineEndDrag += OnNumberLineEndDrag;
			inputsTracker.OnNumberLineCancelDrag += OnNumberLineCancelDrag;
			inputsTracker.OnNumberLinePinch += OnNumberLinePinch;
			// Begin, update and end of a pinch all go to one handler, which only stops inertia and
			// resets the drag anchor.
			inputsTracker.OnNumberLineBeginPinch += OnNumberLinePinch;
			inputsTracker.OnNumberLineEndPinch += OnNumberLinePinch;
		}
		private void OnDestroy()
		{
			if(inputsTracker != null)
			{
				inputsTracker.OnNumberLinePointerDown -= OnPointerDown;
				inputsTracker.OnNumberLineDrag -= OnNumberLineDrag;
				inputsTracker.OnNumberLineEndDrag -= OnNumberLineEndDrag;
				inputsTracker.OnNumberLineCancelDrag -= OnNumberLineCancelDrag;
			}
		}
		#endregion

		#region Private Methods
		#region Events
		private void InitializeDrag(PointerEventData eventData)
		{
			dragInitialized = true;
			originStartValue = numberLineController.OriginPosition;
			// Camera.main converts the screen point to world space, so the drag offset is in world
			// units along the line.
			startDragPosition = Camera.main.ScreenToWorldPoint(eventData.position);
			deltaIntertia = 0;
		}
		private void OnNumberLineDrag(INumberLine _numberline, PointerEventData eventData)
		{
			if (!isLocked)
			{
				if(!dragInitialized) InitializeDrag(eventData);
				currentDragPosition = Camera.main.ScreenToWorldPoint(eventData.position);
				// The offset is taken from the anchor, not added per event. Example: start origin
				// 2 and pointer moved 1.5 world units right give origin 3.5.
				double originPosition = originStartValue + (currentDragPosition - startDragPosition).x;
				deltaIntertia = originPosition - numberLineController.OriginPosition;
				numberLineController.SetOriginPosition(originPosition);
			}
		}
		private void OnNumberLineEndDrag(INumberLine _numberline, PointerEventData eventData)
		{
			if (!isLocked && inertiaEnabled)
			{
				// The glide distance is ten times the last step, and the duration is half the
				// step's size but at least 0.5 s. Example: a step of 0.4 glides 4 over 0.5 s; a
				// step of 3 glides 30 over 1.5 s.
				StartCoroutine(Initertia(deltaIntertia * 10.0f, Math.Max(0.5f, (float)Math.Abs(deltaIntertia) * 0.5f) ));
			}
			dragInitialized = false;
		}
		private void OnNumberLineCancelDrag(INumberLine _numberline, PointerEventData eventData) { StopAllCoroutines(); }
		private void OnNumberLinePinch(INumberLine _numberline, IPinchController _pinchController)
		{
			StopAllCoroutines();
			dragInitialized = false;
		}
		private void OnPointerDown(INumberLine _numberline, PointerEventData eventData) { StopAllCoroutines(); }
		#endregion
		#region Coroutines
		/// <summary>
		/// Animates from the origin at coroutine start to that value plus _x with quint ease-out,
		/// writing each value through SetOriginPosition.
		/// </summary>
		System.Collections.IEnumerator Initertia(double _x, float _t)
		{
			double startValue = numberLineController.OriginPosition;
			yield return NumberLineAnimationUtils.Lerp(startValue, startValue + _x, _t, Ease.QuintOut, numberLineController.SetOriginPosition);
		}
		#endregion
		#endregion
		#endregion

		#region Private Fields
		private Vector3 startDragPosition = Vector3.zero;
		private Vector3 currentDragPosition = Vector3.zero;
		#endregion
	}
}
