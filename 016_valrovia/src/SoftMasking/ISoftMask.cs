using UnityEngine;

namespace SoftMasking
{
	/// <summary>
	/// Interface for providing soft masking functionality to <c>MaskableGraphic</c>.
	/// </summary>
	/// <remarks>
	/// Usually should be used by the same component that implements
	/// <c>IMaskable</c> or <c>IMaterialModifier</c>. But if you
	/// need to provide some other functionality outside of
	/// <c>Mask</c>, instead of inheriting <c>Mask</c> you can
	/// create another component that implements this interface
	/// to provide soft masking to the <c>MaskableGraphic</c>.
	/// </remarks>
	public interface ISoftMask {

		/// <summary>
		/// Does this soft mask component is alive?
		/// </summary>
		/// <remarks>
		/// May be false if the component is on disabled GameObject and
		/// still exists. In this case <c>MaskableGraphic</c> that implements
		/// <c>ISoftMaskable</c> may choose to ignore this mask.
		/// Consider, however, that <c>isActiveAndEnabled</c> returns
		/// false in such case too, so if you are inherited <c>Mask</c>,
		/// it does everything for you.
		/// </remarks>
		bool isAlive { get; }

		/// <summary>
		/// Is soft masking currently enabled?
		/// </summary>
		/// <remarks>
		/// Normally should return true if GameObject is active,
		/// component is enabled and hierarchy of its masks is alive.
		/// <para>
		/// Note that when calling soft-masking methods, component
		/// may not check if the mask is actually enabled.
		/// </para>
		/// </remarks>
		bool isMaskingEnabled { get; }

		/// <summary>
		/// Create replacement for the material of the <c>MaskableGraphic</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// You will need to release replacements created this way.
		/// </para>
		/// <para>
		/// Soft mask component may choose to return material unchanged,
		/// if, for instance, it is not enabled.
		/// </para>
		/// <para>
		/// If original is null, may return null or soft mask material.
		/// It may also return material for <c>Graphic</c> in case if
		/// caller started from there.
		/// </para>
		/// <para>
		/// Implementation should consider caching obtained materials. In such case
		/// <c>ReleaseReplacement()</c> might do nothing and just return immediately.
		/// </para>
		/// </remarks>
		Material GetReplacement(Material original);

		/// <summary>
		/// Release replacement material that was created earlier.
		/// </summary>
		/// <remarks>
		/// Note that implementation may choose to cache and reuse materials.
		/// In such case it wouldn't do anything with the replacement material that
		/// was passed in, only releasing it's reference to the material.
		/// </remarks>
		void ReleaseReplacement(Material replacement);

		/// <summary>
		/// Called when transform of the child <c>MaskableGraphic</c> changes.
		/// </summary>
		/// <remarks>
		/// You will need to manually track the moment when transform is changed
		/// to call this method. Use, for example, <c>UpdateComponent</c>.
		/// </remarks>
		void UpdateTransformChildren(Transform transform);
	}
}
