/*
 * UnityEvent with one int argument; nothing in this file raises it.
 */
namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI
{
	public class BitmapDrawingToolSlotSaverEvent : UnityEngine.Events.UnityEvent<int> { }
}
