/*
 * Carries the sandbox questions for one chapter and session and turns them into localization
 * entries whose keys come from that pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.School.Core.Curriculum
{
    [Serializable]
    public class SandboxQuestions
    {
        public string Title;
        public string[] Content;
    }

    [Serializable]
    public class SandboxQuestionsInfo
    {
        private Dictionary<string, string> localizedContent;

        public string Culture;
        public int Grade;
        public int Chapter;
        public int Session;
        public string[] Questions;
        public string Title;

        /// <summary>
        /// Pads each number to two digits, so chapter 3, session 7 gives Session_03_07.
        /// </summary>
        public string Key => $"Session_{Chapter:00}_{Session:00}";

        public Dictionary<string, string> LocalizedContent
        {
            get
            {
                // Built once and cached, so later changes to Questions are not reflected.
                return localizedContent ?? (localizedContent = GenerateLocalizedContent());
            }
        }

        public string[] LocalizationKeys => LocalizedContent.Select(c => c.Key).ToArray();

        public Dictionary<string, string> GenerateLocalizedContent()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // A single question keeps the bare key, while several get an index suffix such as
            // Session_03_07_0 and Session_03_07_1. An empty array yields an empty dictionary.
            if (Questions.Length == 1)
            {
                dictionary[Key] = Questions.First();
            }
            else
            {
                for (int loop = 0; loop < Questions.Length; loop++)
                {
                    dictionary.Add($"{Key}_{loop}", Questions[loop]);
                }
            }

            return dictionary;
        }
    }
}
