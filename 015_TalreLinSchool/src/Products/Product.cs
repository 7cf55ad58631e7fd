using System.Collections.Generic;
using TalreLin.School.Localization.Bridge;
using UnityEngine;
using VALROVIA.Glocalization;

namespace TalreLin.School.Products
{
    /// <summary>
    /// A product the app can run as: its info (name, Resources folder, year), its build flags,
    /// its locales and the localization module it adds to each of them.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/School/Product")]
    public class Product : ScriptableObject, IProductInfo
    {
        [SerializeField] private string productName;
        [SerializeField] private string resourcesDirectory;
        [SerializeField] private int year;
        [SerializeField] private ProductEnvironmentSettings environmentSettings = new ProductEnvironmentSettings();
        [SerializeField] private TeacherModeSettings teacherModeSettings = new TeacherModeSettings();
        [SerializeField] private LocaleSettings localeSettings;
        [SerializeField] private List<ProductLocalizationModule> productLocalizationModules = new List<ProductLocalizationModule>();

        public string Name => productName;
        public string ResourcesDirectory => resourcesDirectory;
        public int Year => year;
        public ProductEnvironmentSettings EnvironmentSettings => environmentSettings;
        public TeacherModeSettings TeacherModeSettings => teacherModeSettings;
        public LocaleSettings LocaleSettings => localeSettings;
        public List<ProductLocalizationModule> ProductLocalizationModules => productLocalizationModules;

        public override string ToString() => productName;
    }
}
