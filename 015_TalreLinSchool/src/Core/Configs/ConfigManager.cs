/*
 * Zenject-managed registry of config names plus a loader for config text. Initialize reads the
 * common and product _ConfigList assets and records each non-empty line as a key, so the map only
 * answers whether a name is listed. LoadConfig then reads GamesConfigs/<name> from product
 * resources, falling back to common ones, and throws when neither exists. The map is created in
 * Initialize, so IsPresent needs Initialize to have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalreLin.School.Products;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Configs
{
    public class ConfigManager : IInitializable, IDisposable
    {
        private readonly IProductResourceLoader productResourceLoader;

        private Dictionary<string, string> configMap;

        public ConfigManager(IProductResourceLoader productResourceLoader)
        {
            this.productResourceLoader = productResourceLoader;
        }

        public void Initialize()
        {

            var commonConfigList = productResourceLoader.LoadCommon<TextAsset>("GamesConfigs/_ConfigList", false);
            var productConfigList = productResourceLoader.LoadProduct<TextAsset>("GamesConfigs/_ConfigList", false);

            if (configMap == null)
            {
                configMap = new Dictionary<string, string>();
            }

            // Names in both lists collapse into one key, because the indexer assignment overwrites
            // instead of adding.
            AddConfigEntries(ExtractConfigNames(commonConfigList.text));
            AddConfigEntries(ExtractConfigNames(productConfigList.text));
        }

        public void Dispose()
        {
            configMap?.Clear();
        }

        private void AddConfigEntries(IEnumerable<string> configNames)
        {
            foreach (var name in configNames)
            {
                // Only the keys matter; each value is stored as "".
                configMap[name] = "";
            }
        }

        /// <summary>
        /// Splitting on both \n and \r with empty entries removed means CRLF files give no blank
        /// names. Lines are not trimmed, so trailing spaces stay part of a name.
        /// </summary>
        private static IEnumerable<string> ExtractConfigNames(string configList) =>
            configList.Split(new[] {'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);

        public bool IsPresent(string configName)
        {
            return configMap.ContainsKey(configName);
        }

        public string LoadConfig(string name, bool unload = false)
        {
            var configFile = Path.Combine("GamesConfigs", name);
            
            TextAsset configAsset = productResourceLoader.LoadProduct<TextAsset>(configFile, true);
            
            if (configAsset == null)
            {
                configAsset = productResourceLoader.LoadCommon<TextAsset>(configFile, true);
            }

            // Both lookups failed, so the missing config is reported as an exception instead of a
            // null string.
            if (!configAsset)
            {
                throw new InvalidOperationException("Config " + name + " could not be found");
            }
            
            var configString = configAsset.text;

            if (unload)
            {
                // The text has already been copied out, so the asset can be released without
                // losing the returned string.
                Resources.UnloadAsset(configAsset);
            }

            return configString;
        }
    }
}
