using Zenject;

namespace VALROVIA.InputEventSystem
{
	/// <summary>
	/// Binds the scene's input event system (the IInputEventSystem that the fraction shape activities, their tool bars and
	/// drop areas inject).
	/// </summary>
	public class InputEventSystemInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.Bind<IInputEventSystem>().To<InputEventHandlerManager>().AsSingle();
		}
	}
}
