using System;

namespace TalreLin.School.Products
{
    /// <summary>
    /// Build flags of a product: development backend and tools, "Pro" scenes and resources, demo mode.
    /// </summary>
    [Serializable]
    public class ProductEnvironmentSettings
    {
        public bool isDev;
        public bool isPro;
        public bool hasDemo;
    }
}
