using Ralvania.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;

namespace TalreLin.School.Products
{
    /// <summary>
    /// Puts a profile's cloud resources in the folder of the product the app runs as.
    /// </summary>
    public class ProductProfileCloudResourcePathProvider : IProfileCloudResourcePathProvider
    {
        private readonly IProductInfo productInfo;

        public ProductProfileCloudResourcePathProvider(IProductInfo productInfo)
        {
            this.productInfo = productInfo;
        }

        public string GetRemoteResourcePath(IProfile profile, string resource)
        {
            return productInfo.Name + "/" + resource;
        }
    }
}
