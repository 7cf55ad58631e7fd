/*
 * Maps a single digit to a sprite chosen by the current thread's UI culture and builds a coloured
 * sprite object from it. GetSprite picks the culture's list, indexes it by the digit and loads the
 * named asset from Resources. CreateSprite wraps that sprite in a new GameObject with a
 * SpriteRenderer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public class NumberTextureUtility
    {
        /// <summary>
        /// Each list holds exactly ten resource names, and the list index is the digit, so entry 7
        /// is the asset shown for 7 in that culture.
        /// </summary>
        private static readonly Dictionary<string, List<string>> cultureNumberTextureMap =
            new Dictionary<string, List<string>>
            {
                {
                    "fr-FR", new List<string>
                    {
                        "0", // zéro
                        "1bis", // un
                        "2quad", // deux
                        "3", // trois
                        "4bis", // quatre
                        "5", // cinq
                        "6", // six
                        "7", // sept
                        "8", // huit
                        "9" // neuf
                    }
                },
                {
                    "en-US", new List<string>
                    {
                        "0",
                        "1bis", // one
                        "2quad", // two
                        "3", // three
                        "4bis", // four
                        "5", // five
                        "6", // six
                        "7bis", // seven
                        "8", // eight
                        "9" // nine
                    }
                },
                {
                    "nb-NO", new List<string>
                    {
                        "0",
                        "1", // ett
                        "2quad", // to
                        "3", // tre
                        "4quad", // fire
                        "5", // fem
                        "6", // seks
                        "7bis", // syv
                        "8", // åtte
                        "9bis" // ni
                    }
                },
                {
                    "nn-NO", new List<string>
                    {
                        "0",
                        "1", // eitt
                        "2quad", // to
                        "3", // tre
                        "4quad", // fire
                        "5", // fem
                        "6", // seks
                        "7bis", // sju
                        "8", // åtte
                        "9bis" // ni
                    }
                },
                {
                    "fi-FI", new List<string>
                    {
                        "0",
                        "1", // yksi
                        "2quad", // kaksi
                        "3", // kolme
                        "4bis", // neljä
                        "5", // viisi
                        "6", // kuusi
                        "7", // seitsemän
                        "8", // kahdeksan
                        "9bis" // yhdeksän
                    }
                }
            };

        /// <summary>
        /// Returns the same dictionary instance that GetSprite reads, so changes made through it
        /// alter later lookups.
        /// </summary>
        public static Dictionary<string, List<String>> DictionaryUsed => cultureNumberTextureMap;

        public static Sprite GetSprite(int number)
        {
            // Keeps only the last digit, so 27 gives 7; a negative input stays negative (-3 % 10
            // is -3), and the list index below then throws.
            number %= 10;
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            // The lookup needs an exact culture name, so "en-GB" or any culture not in the map
            // throws KeyNotFoundException.
            var numbersSprites = cultureNumberTextureMap[cultureInfo.Name];
            // Builds a path such as "NumberTex/5" under a Resources folder; Unity returns null
            // when no such sprite asset exists.
            return Resources.Load<Sprite>("NumberTex/" + numbersSprites[number]);
        }

        public static GameObject CreateSprite(int number, Color color)
        {
            Sprite sprite = GetSprite(number);
            // The name uses the original number, so 27 is named "Sprite_27" although it shows the
            // sprite for 7.
            var tin = new GameObject
            {
                name = "Sprite_" + number
            };

            // Adds the renderer and then fetches it again, so spriteRenderer refers to that newly
            // added component.
            tin.AddComponent<SpriteRenderer>();
            var spriteRenderer = tin.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = color;
            return tin;
        }
    }
}
