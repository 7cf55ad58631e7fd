/*
 * Sets up the demo profile context. It marks the user as subscribed and not completed, so demo
 * mode then depends only on the product flag, and binds a Profile nicknamed "Demo".
 */
using TalreLin.School.Profiles;
using TalreLin.School.Products;
using Ralvania.Profiles;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Demo
{
	[RequireComponent(typeof(ProfileContextMonoInstaller))]
	public class DemoProfileMonoInstaller : MonoInstaller
	{
		[Inject]
		private IProductInfo productInfo;
		[Inject]
		private DemoManager demoManager;
		[Inject]
		private ProductEnvironmentSettings envSettings;

		public override void InstallBindings()
		{
			demoManager.UserHasSubscribedDemo = true;
			demoManager.UserHasCompletedDemo = false;

			Container.BindInstance<Profile>(new Profile() { Nickname = "Demo" });
		}
	}
}
