/*
 * Connects hub scenery: indexed RectTransform elements, an avatar root, a saved float position,
 * two linked int callbacks, icon setup with last-level scaling, a refresh, and a HubConfig.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Hub.Customizable
{
    public interface ISceneryLinker
    {
        RectTransform GetElement(int index);

        Transform AvatarRoot { get; }

        float SavablePosition { get; set; }

        void Link(Action<int> FunctionToLink1, Action<int> FunctionToLink2);

        void SetupIcons(List<Sprite> icons, bool _scaleLastLevel, float scaleSprite);

        void Refresh();

        void SetConfig(HubConfig _config);
    }
}
