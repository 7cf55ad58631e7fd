/*
 * Keeps product-specific localization modules attached to the active UI locale. OnLocaleSet strips
 * the product's modules from the previous UI locale when it changes, records the new one in
 * productLocale and attaches the matching module without reloading. AddProductLocalizationModules
 * and CleanProductLocalizationModules are static so they can be used without a loader. Dispose
 * strips product modules from every locale in the product's locale settings.
 */
using System;
using System.Linq;
using TalreLin.School.Products;
using VALROVIA.Glocalization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using AsyncOperation = System.Threading.Tasks.Task;
using Object = UnityEngine.Object;

namespace TalreLin.School.Localization.Bridge
{
    [Serializable] 
    public class ProductLocalizationModule
    {
        [SerializeField] public Glocale glocale;
        [SerializeField] public LocalizationModule localizationModule;
    }
    
    public class ProductLocalizationLoader : ILocaleHandler, IPrioritizable, IDisposable
    {
        private readonly LocalizationManager localizationManager;
        private readonly Product product;
        /// <summary>
        /// The UI locale that last received this product's module; it stays null until the first
        /// OnLocaleSet.
        /// </summary>
        private Glocale productLocale;

        public int Priority => 10;
        
        public ProductLocalizationLoader(LocalizationManager localizationManager, Product product)
        {
            this.localizationManager = localizationManager;
            this.product = product;
        }
        
        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            // When the UI locale changes, modules are removed from the previous one.
            if (productLocale && productLocale != localeUI)
            {
                CleanProductLocalizationModules(product, productLocale);
            }

            productLocale = localeUI;
           
            // Adds the module for localeUI and does not reload. First throws if the product has no
            // module for that locale.
            AddProductLocalizationModules(product, localeUI, localizationManager, forceReload: false);
        }

        public static void AddProductLocalizationModules(Product product, Glocale locale, LocalizationManager localizationManager, bool forceReload = true)
        {
            // First throws InvalidOperationException when the product lists no module for this
            // locale.
            var module = product.ProductLocalizationModules.First(t => t.glocale == locale).localizationModule;
            
            // Cleaning first keeps one product module per locale, so calling this twice for the
            // same locale does not add the module twice.
            CleanProductLocalizationModules(product, locale);
            locale.LocalizationModules.Add(module);

            if (forceReload)
            {
                // With forceReload, a loaded locale is unloaded before loading again, so the
                // module just added takes part in the load.
                if (localizationManager.IsLocaleLoaded(locale))
                {
                    localizationManager.UnloadLocalizations(locale);
                }

                localizationManager.LoadLocalizations(locale);
            }
        }

        public static void CleanProductLocalizationModules(Product product, Glocale locale)
        {
            foreach (var module in product.ProductLocalizationModules.Select(p => p.localizationModule))
            {
                if (locale.LocalizationModules.Contains(module))
                {
                    locale.LocalizationModules.Remove(module);
                }
            }

            // Also drops any module whose name starts with "Product", even one this product does
            // not list, so modules left by another product are removed too.
            locale.LocalizationModules.RemoveAll(m => m.name.StartsWith("Product"));
        }

        public void Dispose()
        {
            foreach (var locale in product.LocaleSettings.Locales)
            {
                CleanProductLocalizationModules(product, locale);
            }
        }
    }
}
