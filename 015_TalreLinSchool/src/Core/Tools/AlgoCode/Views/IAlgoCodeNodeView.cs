/*
 * Node view with a settable token, its RectTransform, and a parent view.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public interface IAlgoCodeNodeView
    {
        string Token { get; set; }
        RectTransform RectTransform { get; }
        IAlgoCodeNodeView Parent { get; }
    }
}
