/*
 * Supplies a goal point for `Flutterer2D`, computed every frame from this RectTransform with the
 * anchor, `decal` and free-anchor settings. It starts disabled. Enabling it raises `OnActivate` so
 * listeners can adopt it as the current target.
 */
using TalreLin.School.Hub.Customizable;
using System;
using UnityEngine;

namespace TalreLin.School.Hub.Navigation
{
	public class Flutterer2DTarget : MonoBehaviour
	{
		private RectTransform anchoredRectTransform;

		public Customizable.RectTransformExtension.AnchorPosition anchoredPosition = Customizable.RectTransformExtension.AnchorPosition.Center;
		[SerializeField, Range(-100, 100)]
		private float decal;
		[SerializeField]
		private Vector2 anchorPercentIfFree;
		public bool flutterAround = true;

		public Vector2 TargetPosition { get; private set; }

		public event Action<Flutterer2DTarget> OnActivate;

		/// <summary>
		/// Starting disabled means the target only updates, and only announces itself, once
		/// something explicitly enables it.
		/// </summary>
		private void Awake() => enabled = false;
		private void SetAsValidTarget() => OnActivate?.Invoke(this);
		private void OnEnable()
		{
			anchoredRectTransform = transform as RectTransform;
			SetAsValidTarget();
		}
		private void Update() => TargetPosition = anchoredRectTransform.GetPosition(anchoredPosition, decal, anchorPercentIfFree);
	}
}
