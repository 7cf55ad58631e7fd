/*
 * Holds one pending config text that overrides normal config selection for the next activity Load.
 * SetConfigFile reads the text from product resources, falling back to common ones. A text counts
 * as present only when it is non-empty, and ResetConfig clears it once it has been consumed.
 */
using TalreLin.School.Products;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Configs {

    public class ConfigBypasser
    {
        [Inject] private IProductResourceLoader resourceLoader;
        bool m_HasAConfigFile;
        string m_ConfigString;        
        public string GetConfigTxt() {  
            return m_ConfigString;
        }
        public void SetConfigFile(string name) {
            
            TextAsset config = resourceLoader.LoadProduct<TextAsset>(name, true);
            

            // A UnityEngine.Object converts to false when missing, so a failed product load falls
            // through to the common resources.
            if (config) {  
                SetConfigTxt(config.text);
                return;
            }

            config = resourceLoader.LoadCommon<TextAsset>(name, false);
            
            SetConfigTxt(config.text);
        }

        public void SetConfigTxt(string _Str) {
            m_ConfigString      = _Str;            
            // Null or empty text leaves no override in place, so Load skips the bypass branch.
            m_HasAConfigFile    = !string.IsNullOrEmpty(_Str);
        }

        public bool HasAConfigFile() {
            return m_HasAConfigFile;
        }

        public void ResetConfig() {
            m_HasAConfigFile    = false;
            m_ConfigString      = "";
        }
    }
}
