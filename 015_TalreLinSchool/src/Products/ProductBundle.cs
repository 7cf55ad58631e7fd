using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Products
{
    /// <summary>
    /// The products the launcher menu offers.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/School/Product Bundle")]
    public class ProductBundle : ScriptableObject
    {
        [SerializeField] private List<Product> products = new List<Product>();

        public IEnumerable<Product> Products => products;
    }
}
