/*
 * Zenject installer that binds INumberLineInputsTracker to the NumberLineInputsTracker assigned in
 * the inspector, as a single instance shared by every injection in its context.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
	public class NumberLineInputsTrackerInstaller : MonoInstaller
	{
		#region Inspector
		[SerializeField] private NumberLineInputsTracker numberLineInputsTracker;
		#endregion

		#region Public Methods
		public override void InstallBindings()
		{
			Container.Bind<INumberLineInputsTracker>().FromInstance(numberLineInputsTracker).AsSingle();
		}
		#endregion
	}
}
