/*
 * Abstracts pointer input: touches as an array or an obsolete list, the mouse position and the
 * touch count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ITouchCtrl
{
    [Obsolete("Use Touches. No GC")]
    List<Touch> LTouch { get; }

    Touch[] Touches();

    Vector3 MousePosition { get; }

    int TouchCount { get; }
}
