using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// GameObject helpers the tools call on their roots and on dragged objects. "Recu" searches the
/// object and all its children, inactive ones included.
/// </summary>
public static class GameObjectExtension
{
    /// <summary>Destroys every child of the object (at the end of the frame, as Destroy does).</summary>
    public static void ClearAllChild(this GameObject _go)
    {
        foreach (Transform child in _go.transform.Cast<Transform>().ToList())
            UnityEngine.Object.Destroy(child.gameObject);
    }

    /// <summary>Destroys the T components of the object and of its children, or of the object alone when _recu is false.</summary>
    public static void DestroyAll<T>(this GameObject _go, bool _recu = true) where T : Component
    {
        foreach (T component in _recu ? _go.GetComponentsInChildren<T>(true) : _go.GetComponents<T>())
            UnityEngine.Object.Destroy(component);
    }

    public static T GetComponentRecu<T>(this GameObject _go)
    {
        return _go.GetComponentInChildren<T>(true);
    }

    public static List<T> GetComponentsRecu<T>(this GameObject _go)
    {
        return _go.GetComponentsInChildren<T>(true).ToList();
    }

    /// <summary>Applies _func to every T component of the object and its children.</summary>
    public static void ApplyAll<T>(this GameObject _go, Action<T> _func)
    {
        _go.GetComponentsRecu<T>().ForEach(_func);
    }

    public static bool IsTypeOf<T>(this GameObject _go)
    {
        return _go.GetComponent<T>() != null;
    }

    public static T GetInterface<T>(this GameObject _go) where T : class
    {
        return _go.GetComponent<T>();
    }

    /// <summary>The direct children of the object.</summary>
    public static List<GameObject> GetChilds(this GameObject _go)
    {
        return _go.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
    }

    /// <summary>All the descendants of the object, depth first.</summary>
    public static List<GameObject> GetChildsRecu(this GameObject _go)
    {
        List<GameObject> result = new List<GameObject>();
        foreach (GameObject child in _go.GetChilds())
        {
            result.Add(child);
            result.AddRange(child.GetChildsRecu());
        }
        return result;
    }

    /// <summary>
    /// World bounds of the renderers of the object and its children (inactive ones when
    /// _includeInactive is set, only those _filter accepts when given); an object without
    /// renderers gives an empty box at its position.
    /// </summary>
    public static Bounds BoundsRender(this GameObject _go, bool _includeInactive = false, Func<Renderer, bool> _filter = null)
    {
        Renderer[] renderers = _go.GetComponentsInChildren<Renderer>(_includeInactive)
            .Where(r => _filter == null || _filter(r)).ToArray();
        if (renderers.Length == 0)
            return new Bounds(_go.transform.position, Vector3.zero);
        Bounds bounds = renderers[0].bounds;
        foreach (Renderer renderer in renderers)
            bounds.Encapsulate(renderer.bounds);
        return bounds;
    }

    /// <summary>
    /// World bounds of the colliders of the object (and of its children when _recu is set); an
    /// object without colliders gives an empty box at its position.
    /// </summary>
    public static Bounds BoundsCollider(this GameObject _go, bool _recu = false)
    {
        Collider[] colliders = _recu ? _go.GetComponentsInChildren<Collider>(true) : _go.GetComponents<Collider>();
        if (colliders.Length == 0)
            return new Bounds(_go.transform.position, Vector3.zero);
        Bounds bounds = colliders[0].bounds;
        foreach (Collider collider in colliders)
            bounds.Encapsulate(collider.bounds);
        return bounds;
    }

    /// <summary>Turns the object to _rot degrees about Z (local rotation unless _local is false).</summary>
    public static void SetZRot(this GameObject _go, float _rot, bool _local = true)
    {
        if (_local)
            _go.transform.localRotation = Quaternion.Euler(0, 0, _rot);
        else
            _go.transform.rotation = Quaternion.Euler(0, 0, _rot);
    }
}
