/*
 * Picks sharedMaterial in edit mode outside play, because reading material there would instantiate
 * a per-renderer copy into the scene; otherwise it returns material.
 */
using UnityEngine;

public static class RendererExtension
{
    public static Material GetMat(this Renderer _rnd)
    {
        Material mat = null;
        if (Application.isEditor && !Application.isPlaying)
        {
            mat = _rnd.sharedMaterial;
        }
        else
        {
            mat = _rnd.material;
        }
        return mat;
    }
}
