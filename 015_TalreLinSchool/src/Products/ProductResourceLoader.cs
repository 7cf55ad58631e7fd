/*
 * Loads assets from Unity's Resources, either under the product's ResourcesDirectory or at the
 * common path as given, through one private helper. Non-generic overloads forward to the generic
 * ones with Object as the type. Load tries the product path first and falls back to the common
 * path. A missing asset throws ProductResourceNotFoundException unless ignoreFail is set, while an
 * asset of the wrong type throws ProductResourceUnexpectedTypeException in every case.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TalreLin.School.Products
{
    /// <summary>
    /// Loads resources from the product's folder (IProductInfo.ResourcesDirectory, under Resources)
    /// or from the common base path, the Resources root that every product shares.
    /// </summary>
    public class ProductResourceLoader : IProductResourceLoader
    {
        private readonly IProductInfo productInfo;

        public ProductResourceLoader(IProductInfo productInfo)
        {
            this.productInfo = productInfo;
        }

        public Object Load(string productResourcePath, bool ignoreFail = false) => Load<Object>(productResourcePath, ignoreFail);

        /// <summary>
        /// The product's copy wins; the common copy is read when the product has none.
        /// </summary>
        public T Load<T>(string productResourcePath, bool ignoreFail = false) where T : Object
        {
            // Passing true here only covers absence, so a product asset of the wrong type still
            // throws rather than falling back to the common copy.
            var asset = LoadProduct<T>(productResourcePath, true);
            return asset != null ? asset : LoadCommon<T>(productResourcePath, ignoreFail);
        }

        public Object LoadProduct(string productResourcePath, bool ignoreFail = false) => LoadProduct<Object>(productResourcePath, ignoreFail);

        /// <summary>
        /// The path is the folder joined with a slash: a ResourcesDirectory of "Dir" and a path of
        /// "Curriculum" load "Dir/Curriculum".
        /// </summary>
        public T LoadProduct<T>(string productResourcePath, bool ignoreFail = false) where T : Object =>
            LoadAt<T>(productInfo.ResourcesDirectory + "/" + productResourcePath, ignoreFail);

        public Object LoadCommon(string commonResourcePath, bool ignoreFail = false) => LoadCommon<Object>(commonResourcePath, ignoreFail);

        public T LoadCommon<T>(string commonResourcePath, bool ignoreFail = false) where T : Object =>
            LoadAt<T>(commonResourcePath, ignoreFail);

        private static T LoadAt<T>(string path, bool ignoreFail) where T : Object
        {
            var asset = Resources.Load(path, typeof(T)) as T;
            if (asset != null)
            {
                return asset;
            }

            // The untyped load tells a missing asset apart from one of another type, which is why
            // a wrong type throws even when ignoreFail is true.
            if (Resources.Load(path) != null)
            {
                throw new ProductResourceUnexpectedTypeException(path, typeof(T));
            }

            if (ignoreFail)
            {
                return null;
            }

            throw new ProductResourceNotFoundException(path);
        }
    }

    public class ProductResourceNotFoundException : Exception
    {
        public ProductResourceNotFoundException(string path) : base("Product resource not found: " + path)
        {
        }
    }

    public class ProductResourceUnexpectedTypeException : Exception
    {
        public ProductResourceUnexpectedTypeException(string path, Type expectedType) :
            base("Product resource " + path + " is not a " + expectedType.Name)
        {
        }
    }
}
