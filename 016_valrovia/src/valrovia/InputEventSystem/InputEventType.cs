/*
 * Lists the pointer event kinds, one for each of the controller's six input methods.
 */
namespace VALROVIA.InputEventSystem
{
	public enum InputEventType
	{
		BEGIN_DRAG,
		DRAG,
		END_DRAG,
		POINTER_DOWN,
		POINTER_UP,
		CLICKED
	}
}
