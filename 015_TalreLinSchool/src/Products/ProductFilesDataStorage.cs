using System.IO;
using UnityEngine;

namespace TalreLin.School.Products
{
    /// <summary>
    /// The folder that holds a product's files under persistentDataPath (app.json, profile_*.json,
    /// caches, logs), and its cleaning.
    /// </summary>
    public class ProductFilesDataStorage
    {
        public static string GetProductStorageFolderPath(IProductInfo product)
        {
            return Path.Combine(Application.persistentDataPath, product.Name);
        }

        /// <summary>
        /// Deletes every file and folder in the product's storage folder.
        /// </summary>
        public static void CleanProductStorage(IProductInfo product)
        {
            var folder = new DirectoryInfo(GetProductStorageFolderPath(product));
            if (!folder.Exists)
                return;

            foreach (var file in folder.GetFiles())
                file.Delete();
            foreach (var directory in folder.GetDirectories())
                directory.Delete(true);
        }
    }
}
