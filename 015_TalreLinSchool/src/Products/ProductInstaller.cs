using TalreLin.School.Core.Curriculum;
using TalreLin.School.Hub;
using Zenject;

namespace TalreLin.School.Products
{
    /// <summary>
    /// Binds the product the app was launched with (the Product that the product menu binds in the
    /// static container) in the project context, before AppInstaller injects it: its info, build
    /// flags, teacher-mode options and resource loader, and the hub config and curriculum from the
    /// product's resources.
    /// </summary>
    public class ProductInstaller : Installer<ProductInstaller>
    {
        [Inject] private Product product;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ProductInfo>()
                .FromInstance(new ProductInfo(product.Name, product.ResourcesDirectory, product.Year));
            Container.BindInstance(product.EnvironmentSettings);
            Container.BindInstance(product.TeacherModeSettings);
            Container.BindInterfacesTo<ProductResourceLoader>().AsSingle();
            Container.Bind<HubConfig>()
                .FromResolveGetter<IProductResourceLoader>(loader => loader.LoadProduct<HubConfig>("Navigation/HubConfig")).AsSingle();
            Container.Bind<ICurriculum>()
                .FromResolveGetter<IProductResourceLoader>(loader => loader.LoadProduct<ScriptableCurriculum>("Curriculum")).AsSingle();
        }
    }
}
