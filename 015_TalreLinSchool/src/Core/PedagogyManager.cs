/*
 * Loads a table of per-chapter integer ranges (a min and a max) from a text resource and answers
 * lookups by chapter. TryLoadPedagogies must run first. It parses the file once, and the loaded
 * flag is set only after a parse, so a missing file is retried on the next call.
 * GetPedagogyForChapter returns the nearest entry at or below the chapter, or 0 to 100 when
 * nothing was loaded.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Products;
using UnityEngine;
using System.IO;
using System.Linq;

namespace TalreLin.School.Core
{
    public class PedagogyManager
    {
        /// <summary>
        /// Serializable so Unity can store and edit these input pipe defaults wherever a Settings
        /// field is serialized.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public int pipeStartInputToolThreshold = 20;
            public ControlPanelInputPipeController.Style pipeDefaultTool = ControlPanelInputPipeController.Style.Write;
            public bool startWithInputToolWrite;
        }

        public class Pedagogy
        {
            public int min;
            public int max;

            public Pedagogy(int min, int max)
            {
                this.min = min;
                this.max = max;
            }
        }

        /// <summary>
        /// Range handed out by GetPedagogyForChapter when no entry was loaded.
        /// </summary>
        private readonly int defaultMinValue = 0;
        private readonly int defaultMaxValue = 100;

        private bool loaded;
        private Dictionary<uint, Pedagogy> pedagogies = new Dictionary<uint, Pedagogy>();

        public bool TryLoadPedagogies(ProductInfo productInfo)
        {
            LoadPedagogies(productInfo);
            // True only when at least one line was parsed; a failed load keeps the empty
            // dictionary created with the field.
            return pedagogies != null && pedagogies.Count > 0;
        }

        private void LoadPedagogies(ProductInfo productInfo)
        {
            // Once a file has been parsed, later calls return at once, even with another product,
            // so the first table stays.
            if (loaded)
                return;
            
            var path = new System.Text.StringBuilder()
                       .Append(productInfo.ResourcesDirectory)
                       .Append("/LD")
                       .Append("/LDChapterPedagogy")
                       .ToString();

            // Resources.Load takes a path relative to a Resources folder, with no file extension.
            TextAsset pedagogyFile = (TextAsset) Resources.Load(path);

            if (pedagogyFile == null)
            {
                Debug.LogErrorFormat("No LDChapterPedagogy found for {0} at {1}", productInfo.Name, path);
                return;
            }
            
            if(pedagogyFile.text == null)
            {
                Debug.LogErrorFormat("The LDChapterPedagogy found for {0} at {1} seems to be empty", productInfo.Name, path);
                return;
            }

            pedagogies = ParsePedagogyFile(pedagogyFile.text);
            loaded = true;
        }

        private Dictionary<uint, Pedagogy> ParsePedagogyFile(string content)
        {
            var returnData = new Dictionary<uint, Pedagogy>();
            var sr = new StringReader(content);
            KeyValuePair<uint, Pedagogy> keyValuePair;
            for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
            {
                
                if(!ParseLine(line, out keyValuePair))
                    continue;
                
                // Add throws on a repeated chapter index, so each chapter may appear only once in
                // the file.
                returnData.Add(keyValuePair.Key, keyValuePair.Value);
            }

            return returnData;
        }

        private bool ParseLine(string line, out KeyValuePair<uint,Pedagogy> keyValuePair)
        {
            keyValuePair = new KeyValuePair<uint, Pedagogy>();
            
            // Lines beginning with '#' or '/' are comments; blank lines are skipped below without
            // logging.
            if(line.StartsWith("#") || line.StartsWith("/"))
                return false;
            
            if(line.Trim().Length == 0)
                return false;
            
            var dataSplit = line.Split('|');
            if (dataSplit.Length != 3)
            {
                Debug.LogErrorFormat("Line {0} does not contain enough data. Please format it the following way: 'ChapterIndex | minValue | maxValue'", line);
                return false;
            }

            // The chapter index must parse as uint, so a negative one fails, while min and max may
            // be negative; ' 3 | 10 | 50 ' gives key 3 with range 10 to 50.
            if (uint.TryParse(dataSplit[0].Trim(), out uint chapterIndex) &&
                int.TryParse(dataSplit[1].Trim(), out int minValue) &&
                int.TryParse(dataSplit[2].Trim(), out int maxValue))
            {
                keyValuePair = new KeyValuePair<uint, Pedagogy>(chapterIndex, new Pedagogy(minValue, maxValue));
            }
            else
            {
                Debug.LogError("Could not parse line " + line);
                return false;
            }

            return true;
        }

        public Pedagogy GetPedagogyForChapter(int chapterIndex)
        {
            if (pedagogies == null || pedagogies.Count == 0)
            {
                Debug.LogWarning("No pedagogy registered in the pedagogy manager. Using default.");
                return new Pedagogy(defaultMinValue, defaultMaxValue);
            }

            // The uint key and int index are compared as long, so a negative chapter matches
            // nothing; keys 0, 3, 7 and chapter 5 leave 0 and 3, giving key 3's range. Last throws
            // if no key is at or below the chapter.
            return pedagogies.Where(pair => pair.Key <= chapterIndex).OrderBy(pair => pair.Key).Last().Value;
        }

        public int GetMaxNumberForAllYear()
        {
            // Starts at 0, so an empty table gives 0; ranges 0 to 20 and 5 to 50 give 50.
            int max = 0;

            foreach (var pedagogy in pedagogies.Values)
            {
                max = max > pedagogy.max ? max : pedagogy.max;
            }

            return max;
        }
    }
}
