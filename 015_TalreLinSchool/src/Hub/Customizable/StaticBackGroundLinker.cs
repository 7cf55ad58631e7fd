/*
 * Linker for a hub background with no chapters. The whole object is one button that calls the
 * first callback with index 0. The other ISceneryLinker members do nothing or return fixed values:
 * scroll position 0, and this transform as the element and the avatar root.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.StatusMenu.Views;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Hub.Customizable {
    public class StaticBackGroundLinker : MonoBehaviour, ISceneryLinker {

        float ISceneryLinker.SavablePosition {
            get {
                return 0;
            }
            set {
                
            }
        }
        
        Transform ISceneryLinker.AvatarRoot {
            get { return transform; }
        }

        RectTransform ISceneryLinker.GetElement(int index) {
            return this.transform as RectTransform;
        }

        void ISceneryLinker.Link(Action<int> FunctionToLink1, Action<int> FunctionToLink2) {
            // Needs a Button on the same object. The second callback is never used, so every click
            // goes to the first.
            GetComponent<Button>().onClick.AddListener(() => FunctionToLink1(0));
        }
        void ISceneryLinker.Refresh() {}
        void ISceneryLinker.SetupIcons(List<Sprite> icons, bool _scaleLastLevel, float _scaleOfTheLastLevelSprite) {}
        public void SetConfig(HubConfig _config) {}
    }
}
