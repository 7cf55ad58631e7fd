/*
 * Declares small option sets shared by the camera code: which axes to follow, easing curves, the
 * plane of movement, transition directions, sides and shaders, rail trigger mode, update timing
 * and trigger shape.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public enum FollowMode													{ BothAxis, HorizontalAxis, VerticalAxis };
	public enum EaseType													{ EaseInOut, EaseOut, EaseIn, Linear };
	public enum MovementAxis												{ XY, XZ, YZ }
	public enum TransitionFXDirection										{ Horizontal, Vertical }
	public enum TransitionFXSide 											{ Left, Right, Up, Down }
	public enum TriggerRailsMode											{ Disable, Enable }
	public enum TransitionsFXShaders										{ Fade, Circle, Shutters, Wipe, Blinds, Texture }
	public enum UpdateType													{ LateUpdate, FixedUpdate, ManualUpdate }
	public enum TriggerShape												{ CIRCLE, RECTANGLE }
}
