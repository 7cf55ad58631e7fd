/*
 * Every overload ends in the list version, which joins the world render bounds of all usable roots
 * and turns that box into the collider's local center and size.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fits a BoxCollider around the renderers of a root (the collider's own object by default); the
/// fitted size is multiplied by _fct.
/// </summary>
public static class BoxColliderExtension
{
    public static void FitWithRenderer(this BoxCollider _col, float _fct = 1f, GameObject _root = null)
    {
        _col.FitWithRenderer(new List<GameObject> { _root != null ? _root : _col.gameObject }, _fct);
    }

    public static void FitWithRenderer(this BoxCollider _col, GameObject _root, float _fct = 1f)
    {
        _col.FitWithRenderer(_fct, _root);
    }

    public static void FitWithRenderer(this BoxCollider _col, List<GameObject> _roots, float _fct = 1f)
    {
        bool any = false;
        Bounds world = default;
        foreach (GameObject root in _roots)
        {
            // Roots that are null or have no renderer are skipped, so their empty box at the
            // root's position cannot stretch the union.
            if (root == null || root.GetComponentsInChildren<Renderer>().Length == 0)
                continue;
            Bounds b = root.BoundsRender();
            if (any) world.Encapsulate(b); else world = b;
            any = true;
        }
        // With no usable root the collider keeps its old center and size.
        if (!any)
            return;
        Transform t = _col.transform;
        Vector3 scale = t.lossyScale;
        _col.center = t.InverseTransformPoint(world.center);
        // Dividing by the absolute lossy scale turns world size into local size, e.g. world width
        // 4 under scale -2 gives 2, then times _fct.
        _col.size = new Vector3(world.size.x / Mathf.Abs(scale.x), world.size.y / Mathf.Abs(scale.y), world.size.z / Mathf.Abs(scale.z)) * _fct;
    }
}
