/*
 * Node view that exposes indexed child containers as RectTransforms, along with their count.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public interface IAlgoCodeNodeContainer : IAlgoCodeNodeView
    {
        int ChildrenCount { get; }
        RectTransform GetContainer(int index);
    }
}
