/*
 * Describes a prefab to place in a scene, with an anchor and a sibling position chosen by mode.
 */
using UnityEngine;

namespace TalreLin.AccountServices.SceneCustomizer
{
    public interface ISceneCustomElement
    {
        GameObject Prefab { get; }
        TextAnchor Anchor { get; }
        int SiblingIndex { get; }
        SiblingIndexMode SiblingMode { get; }
    }

    public enum SiblingIndexMode
    {
        First,
        Last,
        Index
    }
}
