/*
 * Binds the inspector-set Settings instance and a single ActivityQuizViewController. The
 * controller's binding is moved into every subcontainer rather than kept in this container.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
	public class ActivityQuizViewInstaller : MonoInstaller
	{
		[SerializeField] ActivityQuizViewController.Settings settings = default;

		public override void InstallBindings()
		{
			this.Container.BindInstance(this.settings);
			this.Container.Bind<ActivityQuizViewController>().AsSingle().MoveIntoAllSubContainers();
		}
	}
}
