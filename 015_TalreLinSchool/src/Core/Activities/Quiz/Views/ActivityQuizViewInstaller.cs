using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
	public class ActivityQuizViewInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			// MoveIntoAllSubContainers makes every sub-container resolve its own single controller
			// rather than sharing one from this context.
			this.Container.Bind<ActivityQuizViewController>().AsSingle().MoveIntoAllSubContainers();
		}
	}
}
