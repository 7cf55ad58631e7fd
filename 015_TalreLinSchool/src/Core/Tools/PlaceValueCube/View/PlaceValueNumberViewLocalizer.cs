/*
 * Builds one-letter place labels from the localized words for 1, 10, 100 and 1000 and hands them
 * to the views. While enabled it is registered with the localizer manager, whose Localize call
 * fills the labels. On the first Update it makes repeated letters distinguishable, adds the
 * decimal suffix in Negative mode and pushes colors and labels to every view, a step that runs
 * only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices;
using TalreLin.School.Core.Tools.PlaceValueCube.Installers;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using Humanizer;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueNumberViewLocalizer : MonoBehaviour, ILocalizer
    {
        [Inject] private LocalizerManager localizerManager;
        [Inject] private PlaceValueMode placeValueMode;
        
        [SerializeField] private List<PlaceValueNumberView> views;

        /// <summary>
        /// One label per place, filled by Localize.
        /// </summary>
        private string[] labels = new string[4];
        private bool initialized = false;
        
        private void OnEnable()
        {
            localizerManager.Register(this);
        }

        private void OnDisable()
        {
            localizerManager.Unregister(this);
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Relies on Localize having run before the first Update, since the labels start empty.
        /// </summary>
        public void Update()
        {
            if (!initialized)
            {
                initialized = true;
                PostInitialisationLocalize();
            }
        }

        public void Localize(Glocale locale, LocalizationManager localizationManager, bool force = false)
        {
            labels = new string[4];

            for (var i = 0; i <= 3; i++)
            {
                // In Negative mode the order flips, so label 0 is for 1000 and label 3 is for 1.
                var decomposed = PlaceValueUtility.GetPow10(placeValueMode == PlaceValueMode.Negative ? 3 - i : i)
                                                  .ToWordsDecomposed(ShowDigitQuantityAs.Numbers,
                                                                     DecompositionSeparator.Equation, locale.CultureInfo);
                // Keeps the first character of the second word in the first '+'-separated part
                // that contains "1"; for a part reading "1 hundred", that is "h".
                labels[i] = decomposed.Split('+').First(e => e.Contains("1")).Split(' ')[1][0].ToString();
            }
        }
        
        private void PostInitialisationLocalize()
        {
            // When all labels differ, every one is uppercased. Otherwise a label that repeats an
            // earlier one is uppercased and the first occurrence stays lowercase, so a, b, a, c
            // becomes a, b, A, c.
            if (labels.Distinct().Count() == labels.Length)
            {
                labels = labels.Select(l => l.ToUpper()).ToArray();
            }
            else
            {
                for (int i = 0; i < labels.Length; i++)
                {
                    var indexOf = Array.IndexOf(labels, labels[i]);
                    if (indexOf != i && indexOf < i)
                    {
                        labels[i] = labels[i].ToUpper();
                    }
                }
            }

            // The suffix is set in a smaller rich-text size and added to labels 0–2 in Negative
            // mode, while label 3 stays bare.
            var suffix = $"<size=9>{TalreLin.AccountServices.Localization.LegacyLocalizationManager.Get("Gym.Activity.PlaceValueBuilder.DecimalSuffix")}</size>";
            
            foreach (var view in views)
            {
                // Colors are set before the labels on each view.
                view.SetUpPlaceValueLabelColors();
                for (var i = 0; i <= 3; i++)
                {
                    if (placeValueMode == PlaceValueMode.Negative && i != 3)
                    {
                        view.SetPlaceValueLabel(i, $"{labels[i]}{suffix}");
                    }
                    else
                    {
                        view.SetPlaceValueLabel(i, labels[i]);
                    }
                }
            }
        }
    }
}
