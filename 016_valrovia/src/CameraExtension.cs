using UnityEngine;

/// <summary>
/// What an orthographic camera sees, as a box, and the fit test that CamOrthoSync and BkCamOrthoSync use to keep an
/// object inside it.
/// </summary>
public static class CameraExtension
{
    /// <summary>World box seen by an orthographic camera: 2*orthographicSize high, aspect times as wide, near to far plane deep.</summary>
    public static Bounds OrthographicBounds(this Camera _cam)
    {
        float height = _cam.orthographicSize * 2f;
        Vector3 center = _cam.transform.position + _cam.transform.forward * ((_cam.nearClipPlane + _cam.farClipPlane) / 2f);
        return new Bounds(center, new Vector3(height * _cam.aspect, height, _cam.farClipPlane - _cam.nearClipPlane));
    }

    /// <summary>
    /// True when _inner lies inside _outer on the axes that are checked. Otherwise _factor is set to the scale (below 1)
    /// that makes _inner as small as _outer on the checked axes where it is larger (1 when it is only off to one side).
    /// </summary>
    public static bool BoundsContainsBounds(this Bounds _outer, Bounds _inner, ref float _factor, bool _x = true, bool _y = true, bool _z = true)
    {
        bool[] axes = { _x, _y, _z };
        bool contains = true;
        _factor = 1f;
        for (int i = 0; i < 3; i++)
        {
            if (!axes[i])
                continue;
            if (_inner.min[i] < _outer.min[i] || _inner.max[i] > _outer.max[i])
                contains = false;
            if (_inner.size[i] > _outer.size[i])
                _factor = Mathf.Min(_factor, _outer.size[i] / _inner.size[i]);
        }
        return contains;
    }
}
