using System;
using UnityEngine;

namespace TalreLin.School.Products
{
    /// <summary>
    /// The product the app runs as: its name, the Resources folder that holds its data (curriculum,
    /// LD tables, configs) and its anniversary year. Bound as itself and as IProductInfo.
    /// </summary>
    [Serializable]
    public class ProductInfo : IProductInfo
    {
        [SerializeField] private string name;
        [SerializeField] private string resourcesDirectory;
        [SerializeField] private int year;

        public ProductInfo()
        {
        }

        public ProductInfo(string name, string resourcesDirectory, int year)
        {
            this.name = name;
            this.resourcesDirectory = resourcesDirectory;
            this.year = year;
        }

        public string Name => name;
        public string ResourcesDirectory => resourcesDirectory;
        public int Year => year;
    }
}
