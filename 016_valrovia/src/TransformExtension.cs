/*
 * Adds Transform helpers. One is a name search below a transform in two traversal orders; the
 * others are setters that change one or all position components in world or local space.
 */
using UnityEngine;

public static class TransformExtension
{
    public enum SearchType { DepthFirst, BreadthFirst };

    /// <summary>
    /// Neither search tests the starting transform itself. BreadthFirst runs FindDeepChild, and
    /// DepthFirst runs FindDeepChildDepthFirst.
    /// </summary>
    public static Transform FindInChildren(this Transform transform, string name, SearchType searchType = SearchType.BreadthFirst)
    {
        Transform t = null;
        switch (searchType)
        {
            case SearchType.DepthFirst:
                t = FindDeepChildDepthFirst(transform, name);
                break;
            case SearchType.BreadthFirst:
                t = FindDeepChild(transform, name);
                break;
        }
        return t;
    }

    /// <summary>
    /// Checks direct children first, then recurses fully into each child in
    /// turn, so a shallow match in a later branch can lose to a deeper one in an earlier branch.
    /// Find also accepts slash-separated paths here.
    /// </summary>
    private static Transform FindDeepChild(this Transform aParent, string aName)
    {
        Transform t = aParent.Find(aName);
        if (t != null)
            return t;

        foreach (Transform child in aParent)
        {
            t = FindDeepChild(child, aName);

            if (t != null)
                return t;
        }

        return null;
    }
    private static Transform FindDeepChildDepthFirst(this Transform aParent, string aName)
    {
        // Pre-order: each child's own name is tested before its subtree, and matching uses exact
        // names only, without slash paths.
        foreach (Transform child in aParent)
        {
            if (child.name == aName)
                return child;
            Transform inner = FindDeepChildDepthFirst(child, aName);
            if (inner != null)
                return inner;
        }
        return null;
    }

    public static void SetX(this Transform t, float x)
    {
        // position returns a Vector3 copy, so one axis is changed by editing the copy and
        // assigning it back. Changing pos.x alone would not move the transform.
        Vector3 pos = t.position;
        pos.x = x;
        t.position = pos;
    }
    public static void SetLocalX(this Transform t, float x)
    {
        // Same pattern in parent space; for a transform without a parent, local and world
        // positions coincide.
        Vector3 pos = t.localPosition;
        pos.x = x;
        t.localPosition = pos;
    }
    public static void SetY(this Transform t, float y)
    {
        Vector3 pos = t.position;
        pos.y = y;
        t.position = pos;
    }
    public static void SetLocalY(this Transform t, float y)
    {
        Vector3 pos = t.localPosition;
        pos.y = y;
        t.localPosition = pos;
    }
    public static void SetZ(this Transform t, float z)
    {
        Vector3 pos = t.position;
        pos.z = z;
        t.position = pos;
    }
    public static void SetLocalZ(this Transform t, float z)
    {
        Vector3 pos = t.localPosition;
        pos.z = z;
        t.localPosition = pos;
    }
    public static void SetXYZ(this Transform t, float x, float y, float z)
    {
        Vector3 pos = t.position;
        // Set overwrites all three components, so the value read just before is fully replaced.
        pos.Set(x, y, z);
        t.position = pos;
    }
    public static void SetLocalXYZ(this Transform t, float x, float y, float z)
    {
        Vector3 pos = t.localPosition;
        pos.Set(x, y, z);
        t.localPosition = pos;
    }
}
