/*
 * Zenject installer that binds the inspector-assigned TouchPinchController as the single
 * IPinchController, which NumberLineInputsTracker takes as an optional injection.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
	public class PinchControllerInstaller : MonoInstaller
	{
		#region Inspector
		[SerializeField] private TouchPinchController pinchController;
		#endregion

		#region Public Methods
		public override void InstallBindings()
		{
			Container.Bind<IPinchController>().FromInstance(pinchController).AsSingle();
		}
		#endregion
	}

}
