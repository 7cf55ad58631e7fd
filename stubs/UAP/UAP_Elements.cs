// Stand-in for the UI Accessibility Plugin's element and group components and its Windows TTS bridge, written for this
// project from its callers (032, 015).
using System;
using UnityEngine;

/// <summary>A UI element the screen reader can focus; m_ManualPositionOrder orders navigation.</summary>
public partial class UAP_BaseElement : MonoBehaviour
{
    public int m_ManualPositionOrder = -1;
}

/// <summary>
/// Root of a group of accessible elements. The group's container is active only while accessibility is on and
/// ShouldActivateContainer (when set) agrees; RefreshNextUpdate asks for that check on the next Update.
/// </summary>
public partial class AccessibleUIGroupRoot : MonoBehaviour
{
    public Func<bool> ShouldActivateContainer;
    bool refreshNextUpdate;
    bool containerActive;

    public void RefreshNextUpdate() => refreshNextUpdate = true;

    void Update()
    {
        if (!refreshNextUpdate) return;
        refreshNextUpdate = false;
        containerActive = UAP_AccessibilityManager.IsEnabled() && (ShouldActivateContainer == null || ShouldActivateContainer());
    }

    public void DeactivateContainer_Internal() => containerActive = false;
}

public static partial class WindowsTTS
{
    /// <summary>No screen reader runs beside the stand-in.</summary>
    public static bool IsScreenReaderDetected() => false;
}
