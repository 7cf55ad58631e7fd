/*
 * Displays a digit code as a row of digit views, each with its text and a sprite looked up by code
 * in a ScriptableObject bundle. BananaCode holds the digits and BananaCodeSettings pairs the digit
 * prefab with the bundle. BananaCodeView.SetDigits clears its container and then creates one view
 * per digit, in order.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;
using System.Linq;

namespace TalreLin.School.Hub.SessionGuidelines.BananaCode.Scripts {
   
    public class BananaCode {
        private readonly string[] digits;

        public BananaCode(IEnumerable<string> digits) {
            // ToArray copies the sequence, so later changes to the source enumerable do not affect
            // the digits.
            this.digits = digits.ToArray();
        }

        public IEnumerable<string> Digits => digits;
    }
     
    [CreateAssetMenu(fileName = "BananaCodeBundle", menuName = "TalreLin/School/BananCodeBundle")]
    public class BananaCodeBundle : ScriptableObject {

        [SerializeField]
        private List<BananaCodeBundleDigit> digits;

        public Sprite GetSpriteForCode(string code) {
            // Matches by exact string equality; if several entries share a code, the first one in
            // the list wins.
            var bananaDigit = digits.Where(d => d.code == code).FirstOrDefault();

            // A code absent from the bundle and a code whose sprite is unset raise different
            // exceptions.
            if (bananaDigit == null)
                throw new ArgumentException($"Code '{code}' not found");

            if (bananaDigit.sprite == null)
                throw new InvalidOperationException($"Code '{code}' sprite not found");

            return bananaDigit.sprite;
        }


        [Serializable]
        class BananaCodeBundleDigit {
            public Sprite sprite;
            public string code;
        }
    }

    [Serializable]
    public class BananaCodeSettings {
        [SerializeField]
        public BananaDigitView digitViewPrefab;
        [SerializeField]
        public BananaCodeBundle bundle;

        public Sprite getSprite(string code) {
            return bundle.GetSpriteForCode(code);
        }

    }
    public class BananaCodeView : View {

        [Inject]
        private IInstantiator instantiator;
        [Inject]
        private BananaCodeSettings settings;
        [SerializeField]
        private Transform container;

        /// <summary>
        /// Any code missing from the bundle throws partway through, leaving the digits before it
        /// already added.
        /// </summary>
        public void SetDigits(BananaCode bananaCode) {
            foreach (Transform digitTransform in container) {
                // Destroy is deferred until the end of the frame, so the old digit objects remain
                // children until then.
                Destroy(digitTransform.gameObject);
            }
            foreach (var digit in bananaCode.Digits) {
                var view = instantiator.InstantiatePrefabForComponent<BananaDigitView>(settings.digitViewPrefab);

                view.Text = digit;
                view.Image = settings.getSprite(digit);

                // Passing false keeps the prefab's local layout values rather than its world
                // position.
                view.transform.SetParent(container, false);
            }
        }
    }
}
