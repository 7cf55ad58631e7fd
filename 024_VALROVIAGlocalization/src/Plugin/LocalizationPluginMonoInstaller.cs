using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
	public abstract class LocalizationPluginMonoInstaller<T> : MonoInstaller, ILocalizationPlugin
	{
		/// <summary>
		/// Internal MonoInstaller do not use
		/// </summary>
		public abstract override void InstallBindings();

		/// <summary>
		/// Injects this installer with the given container and then installs its bindings
		/// </summary>
		/// <param name="container">DiContainer to use when invoking this installer</param>
		public void Install(DiContainer container)
		{
			// Injection must come first so Container is set before InstallBindings uses it.
			container.Inject(this);
			InstallBindings();
			// Each plugin must bind a type manager for its own T; the assertion checks that after
			// installing.
			ModestTree.Assert.That(Container.HasBinding<ILocalizationTypeManager<T>>());
		}
	}
}
