/*
 * Add swaps the injected product's name in a path for a {0} placeholder before the base bundle
 * stores it. GetPath fills that placeholder back in with the name.
 */
using TalreLin.School.Products;
using Zenject;
using UnityEngine;

namespace TalreLin.School.Utilities.ResourceAsset
{
    [CreateAssetMenu(menuName = "Studio Tools/Resources/ProductResourceBundle", fileName = "ResourceBundle")]
    public class ProductResourceBundle : ResourceBundle
    {
        [Inject]
        private ProductInfo productInfo;

        protected override string GetPath(string alias)
        {
            // The name is put back into whatever format string the base bundle returns for the
            // alias.
            return string.Format(base.GetPath(alias), productInfo.Name);
        }

        public override void Add(string alias, string path)
        {
            base.Add(alias, productInfo != null ? path.Replace(productInfo.Name, "{0}") : path);
        }
    }
}
