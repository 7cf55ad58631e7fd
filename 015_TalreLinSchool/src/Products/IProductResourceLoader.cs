using UnityEngine;

namespace TalreLin.School.Products
{
    /// <summary>
    /// Loads resources by path; ignoreFail true accepts a null result where a missing asset would
    /// otherwise throw ProductResourceNotFoundException.
    /// </summary>
    public interface IProductResourceLoader
    {
        /// <summary>
        /// Load product resource by path.
        /// </summary>
        /// <param name="productResourcePath">Product resource path relative to the product base path.</param>
        /// <param name="ignoreFail">True if a null return value is accepted.</param>
        /// <returns>An instance of the resource.</returns>
        /// <exception cref="ProductResourceNotFoundException">If the asset could not be found.</exception>
        /// <seealso cref="Load{T}(string, bool)"/>.
        Object Load(string productResourcePath, bool ignoreFail = false);

        /// <summary>
        /// Load product resource by path.
        /// </summary>
        /// <typeparam name="T">The type of the resource instance to load.</typeparam>
        /// <param name="productResourcePath">Product resource path relative to the product base path.</param>
        /// <param name="ignoreFail">True if a null return value is accepted.</param>
        /// <returns>An instance of the resource.</returns>
        /// <exception cref="ProductResourceNotFoundException">If the asset could not be found.</exception>
        /// <exception cref="ProductResourceUnexpectedTypeException">If the asset is not of type T.</exception>
        T Load<T>(string productResourcePath, bool ignoreFail = false) where T : Object;

        /// <summary>
        /// Load product resource by path.
        /// Use only if there's no implicit way of knowing whether the path is relative to the current product's base path or the common base path.
        /// </summary>
        /// <param name="productResourcePath">Product resource path relative to the product base path.</param>
        /// <param name="ignoreFail">True if a null return value is accepted.</param>
        /// <returns>An instance of the resource.</returns>
        /// <exception cref="ProductResourceNotFoundException">If the asset could not be found.</exception>
        /// <seealso cref="LoadProduct{T}(string, bool)"/>.
        Object LoadProduct(string productResourcePath, bool ignoreFail = false);

        /// <summary>
        /// Load product resource by path.
        /// Use only if there's no implicit way of knowing whether the path is relative to the current product's base path or the common base path.
        /// </summary>
        /// <typeparam name="T">The type of the resource instance to load.</typeparam>
        /// <param name="productResourcePath">Product resource path relative to the product base path.</param>
        /// <param name="ignoreFail">True if a null return value is accepted.</param>
        /// <returns>An instance of the resource.</returns>
        /// <exception cref="ProductResourceNotFoundException">If the asset could not be found.</exception>
        /// <exception cref="ProductResourceUnexpectedTypeException">If the asset is not of type T.</exception>
        T LoadProduct<T>(string productResourcePath, bool ignoreFail = false) where T : Object;

        /// <summary>
        ///  Load product resource by path.
        ///  Same as <see cref="LoadProduct(string, bool)" />, but for the common base path.
        /// </summary>
        /// <param name="commonResourcePath">Common resource path, relative to the common base path.</param>
        /// <param name="ignoreFail">True if a null return value is accepted.</param>
        /// <returns>An instance of the resource.</returns>
        /// <exception cref="ProductResourceNotFoundException"></exception>
        Object LoadCommon(string commonResourcePath, bool ignoreFail = false);

        /// <summary>
        ///  Load product resource by path.
        ///  Same as <see cref="LoadProduct{T}(string, bool)" />, but for the common base path.
        /// </summary>
        /// <typeparam name="T">The type of the resource instance to load.</typeparam>
        /// <param name="commonResourcePath">Common resource path, relative to the common base path.</param>
        /// <param name="ignoreFail">True if a null return value is accepted.</param>
        /// <returns>An instance of the resource.</returns>
        /// <exception cref="ProductResourceNotFoundException"></exception>
        /// <exception cref="ProductResourceUnexpectedTypeException">If the asset is not of type T.</exception>
        T LoadCommon<T>(string commonResourcePath, bool ignoreFail = false) where T : Object;
    }
}
