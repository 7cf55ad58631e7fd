/*
 * Node container that also exposes a RectTransform for its parameters.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public interface IAlgoCodeParameterContainer : IAlgoCodeNodeContainer
    {
        RectTransform ParameterContainer { get; }
    }
}
