/*
 * Checks the localization module as its shipped installer asset binds it, with no other installers
 * involved. The constructor builds a scene context from that installer, and each test resolves the
 * locale manager, the localization manager or a type manager from the context's container. The
 * tests then switch locales and check translations, key lists, fallbacks and fonts. Font bundles
 * are built in code by AddFonts and handed to the type manager before Localized creates the bound
 * component, so the fonts must be added first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using VALROVIA.Glocalization.Plugin;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace School.Tests
{
    /// <summary>Localization (024 and its TMP font plug-in 006), bound by GlocalizationScriptableInstaller from the shipped assets.</summary>
    public class LocalizationTests : EngineTest
    {
        /// <summary>
        /// Passed to the base test so that Resources.Load in the constructor reads from this
        /// folder.
        /// </summary>
        static readonly string Root = RepoPath("024_VALROVIAGlocalization/Resources");
        readonly DiContainer container;

        public LocalizationTests() : base(Root)
        {
            var installer = (GlocalizationScriptableInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            // The loaded installer is the scene context's only ScriptableObjectInstaller, so every
            // binding the tests resolve comes from it.
            container = SceneContext.Create(SceneManager.GetActiveScene(), c => c.ScriptableObjectInstallers = new[] { installer }).Container;
            Player.Frame();
        }

        T Get<T>() => container.Resolve<T>();

        [Fact]
        public void LocaleAndUiLocaleAreSetCascadingToBaseLocalesAndAnUnavailableOneIsRefused()
        {
            var locales = Get<LocaleManager>();
            // Before any call the UI locale is en-US.
            Assert.Equal("en-US", locales.CurrentLocaleUI.CultureName);

            // SetLocale and SetLocaleUI are set separately and each is checked on its own.
            locales.SetLocale("fr-FR");
            locales.SetLocaleUI("fr-FR");

            Assert.Equal("fr-FR", locales.CurrentLocale.CultureName);
            // Choosing fr-FR also leaves the base locale en-US loaded, which is the cascade the
            // test name refers to.
            Assert.True(Get<LocalizationManager>().IsLocaleLoaded(locales.GetLocale("en-US")));
            // A Glocale newly created in code is not among the available locales, so SetLocaleUI
            // refuses it just as SetLocale refuses "de".
            var german = ScriptableObject.CreateInstance<Glocale>();
            Assert.Throws<ArgumentOutOfRangeException>(() => locales.SetLocaleUI(german));
            Assert.Throws<ArgumentOutOfRangeException>(() => locales.SetLocale("de"));
            // The refused calls left the UI locale that was set earlier.
            Assert.Equal("fr-FR", locales.CurrentLocaleUI.CultureName);
        }

        [Fact]
        public void KeyIsTranslatedFromTheTextBundleFallingBackToTheBaseLocale()
        {
            var localization = Get<LocalizationManager>();
            Get<LocaleManager>().SetLocaleUI("fr-FR");

            Assert.Equal("Bonjour", localization.Get<string>("hello"));
            // "only.en" has no French text, so it comes from en-US.
            Assert.Equal("Only in English", localization.Get<string>("only.en"));
            // For an unknown key, GetObject returns null, while Get<string> throws
            // ArgumentException.
            Assert.Null(localization.GetObject("missing", Get<LocaleManager>().CurrentLocaleUI));
            Assert.Throws<ArgumentException>(() => localization.Get<string>("missing"));
        }

        [Fact]
        public void KeysAreListedForTheAskedLocaleNotTheUiLocale()
        {
            var locales = Get<LocaleManager>();
            locales.SetLocaleUI("fr-FR");

            // The UI locale is fr-FR, yet the keys listed for en-US include the English-only key.
            Assert.Contains("only.en", Get<ILocalizationTypeManager<string>>().GetKeys(locales.GetLocale("en-US")));
        }

        [Fact]
        public void LocalizerSetsTextAndFontAndFollowsTheLocale()
        {
            AddFonts<LocalizationFontBundle, LocalizationFont, Font>(() => new Font());
            var text = Localized<Text>(("text", "hello"), ("font", "font.text"));
            // Before any switch, the Localizer has applied the en-US text and font.
            Assert.Equal(("Hello", "LatinSans"), (text.text, text.font.name));

            // The component is already awake, so the change must reach it through the Localizer
            // following the locale.
            Get<LocaleManager>().SetLocaleUI("fr-FR");

            Assert.Equal(("Bonjour", "LatinSerif"), (text.text, text.font.name));
        }

        [Fact]
        public void TmpFontPluginSwapsTheFontAssetPerLocale()
        {
            // The CreateInstance method group serves as the Func<TMP_FontAsset> factory, giving
            // one asset per locale.
            AddFonts<LocalizationTMPFontBundle, LocalizationTMPFont, TMP_FontAsset>(ScriptableObject.CreateInstance<TMP_FontAsset>);
            var text = Localized<TextMeshProUGUI>(("font", "font.text"));
            Assert.Equal("LatinSans", text.font.name);

            Get<LocaleManager>().SetLocaleUI("fr-FR");

            Assert.Equal("LatinSerif", text.font.name);
        }

        /// <summary>
        /// A font bundle per locale ("font.text": LatinSans in en, LatinSerif in fr), given to the type manager the plug-in
        /// binds. Built here: the stand-in's Resources cannot read a bundle (an enumerable ScriptableObject) from JSON yet.
        /// </summary>
        void AddFonts<TBundle, TFont, T>(Func<T> font) where TBundle : LocalizationBundle<T> where TFont : Localization<T>, new() where T : Object
        {
            // Builds one bundle per available locale; with en-US and fr-FR, en-US gets a font
            // named LatinSans and fr-FR one named LatinSerif.
            foreach (var locale in Get<LocaleManager>().AvailableLocales)
            {
                var resource = font();
                resource.name = locale.CultureName == "en-US" ? "LatinSans" : "LatinSerif";
                // Serialized returns its target, so the calls nest: first "key" is set, then
                // "resource".
                var localization = Serialized(Serialized(new TFont(), "key", "font.text"), "resource", resource);
                // Each bundle has a single localization, for the key "font.text".
                var bundle = Serialized(ScriptableObject.CreateInstance<TBundle>(), "localizations", new List<TFont> { localization });
                ((LocalizationTypeManager<T>)Get<ILocalizationTypeManager<T>>()).Add(bundle, locale);
            }
        }

        /// <summary>A scene object with a Localizer binding fields of its T component to keys, woken after injection.</summary>
        T Localized<T>(params (string field, string key)[] bindings) where T : Component
        {
            var go = new GameObject("Localized");
            // Kept inactive so that Localizer's Awake does not run before InjectGameObject.
            go.SetActive(false);
            var component = go.AddComponent<T>();
            var fields = new List<LocalizedComponentField>();
            // Each (field, key) pair binds a member of the same component, for example ("text",
            // "hello").
            foreach (var (field, key) in bindings) fields.Add(new LocalizedComponentField(component, field, key));
            Serialized(go.AddComponent<Localizer>(), "localizedFields", fields);
            container.InjectGameObject(go);
            // Activation comes after injection, so the Localizer wakes with its dependencies
            // already in place.
            go.SetActive(true);
            return component;
        }
    }
}
