/*
 * Builds a string localization bundle from a text resource made of key=value lines. Parse loads
 * the TextAsset, strips any outer quote wrapper and collapses doubled quotes, then walks the
 * lines. It skips comment and blank lines and splits each remaining line at its first '='. Each
 * pair is added unless its key is already present, so the first occurrence of a key wins.
 */
using System;
using UnityEngine;
using System.IO;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTextBundleDotPropertiesParser : ILocalizationBundleParser<string>
    {
        public Type LocalizationType
        {
            get { return typeof(string); }
        }
        public Type ExternalBundleType
        {
            get { return typeof (TextAsset); }
        }
        public string ExternalBundleExtension
        {
            get { return "txt"; }
        }
        public string ExternalBundleFormat
        {
            get { return "DotProperties"; }
        }

        public ILocalizationBundle Parse(string bundlePath)
        {
            // Resources.Load takes a path relative to a Resources folder, without the file
            // extension.
            TextAsset textAsset = Resources.Load <TextAsset>(bundlePath);

            // A missing asset is logged, and null is returned instead of a bundle, so callers must
            // handle null.
            if (textAsset == null || textAsset.text == null)
            {
                Debug.LogError("No text found for resource: " + bundlePath);
                return null;
            }

            LocalizationTextBundle asset = ScriptableObject.CreateInstance<LocalizationTextBundle>();
            StringReader reader = new StringReader(CleanXlsmFileContent(textAsset.text));

            for (string line = reader.ReadLine();
                     line != null;
                     line = reader.ReadLine())
            {
                // The check looks only at the first characters, so an indented "# x" is not
                // treated as a comment and goes on to be parsed.
                if (line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("//"))
                {
                    continue;
                }
                // Lines made only of whitespace are skipped.
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                
                string[] splitResult = SplitLine(line);

                // Only a line without '=' gives a length other than 2. Because the split is at the
                // first '=', "a=b=c" gives key "a" and value "b=c". Keys and values are not
                // trimmed, so "a = b" gives key "a " and value " b".
                if (splitResult.Length != 2)
                {
                    Debug.Log("Failed to parse <"+line+">");
                    continue;
                }

                // A later duplicate key is logged and dropped, so the first value is kept.
                if (asset.ContainsKey(splitResult[0]))
                {
                    Debug.Log("Key already in dictionary : " + splitResult[0]);
                    continue;
                }
                else
                {
                    // The two-character sequence backslash-n in a value becomes a real newline.
                    asset.AddText(splitResult[0], splitResult[1].Replace("\\n", "\n"));
                }
            }

            return asset;
        }

        public ILocalizationBundle<string> ParseGeneric(string bundlePath)
        {
            return null;
        }

        /// <summary>
        /// If the content starts with a quote, the text between the first character and the last
        /// quote is kept. Every doubled quote then becomes a single quote, so "a=""x""" turns into
        /// a="x".
        /// </summary>
        private static string CleanXlsmFileContent(string _fileContent)
        {
            if (_fileContent.Length > 0 && _fileContent[0] == '"')
            {
                int lastQuoteIndex = _fileContent.LastIndexOf('"');
                _fileContent = _fileContent.Substring(1, lastQuoteIndex - 1);
            }
            
            return _fileContent.Replace("\"\"", "\"");
        }

        private static string[] SplitLine(string line)
        {
            // The split uses the first '=' only; an empty array signals that the line has no
            // separator.
            int index = line.IndexOf('=');
            if (index == -1)
            {
                return new string[0];
            }
            return new string[] { line.Substring(0, index), line.Substring(index + 1) };
        }
    }
}
