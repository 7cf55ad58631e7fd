/*
 * Text-displaying view holding an anchor side, a Vector2 offset and an integer array size, which
 * raises onArraySizeChange with itself as the argument; a separate interface asks for a size
 * refresh.
 */
using System;
using UnityEngine;
using TalreLin.School.Core.Tools.TextDisplayer;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public interface IArrayDimensionInfo : ITextDisplayer, IView
    {
        event Action<IArrayDimensionInfo> onArraySizeChange;

        DotsArray.DotsArrayDimensionAnchor Anchor { get; set; }
        Vector2 Offset { get; set; }
        Vector2Int ArraySize { get; set; }
    }

    public interface IArrayDimensionInfoAutoSizer
    {
        void RefreshSize();
    }
}
