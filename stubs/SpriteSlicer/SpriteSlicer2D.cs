// Stand-in for the Sprite Slicer 2D asset: slicing a sprite along a line into pieces, and exploding a sprite into pieces.
// Written for this project from its callers (015 SliceNumbers_Quiz Sliceable). The asset cuts the polygon of the sprite's
// PolygonCollider2D; the stand-in engine has no polygon shapes, so no sprite can be cut: the slice list gets nothing
// and explosions leave the sprite whole.
using System.Collections.Generic;
using UnityEngine;

public static partial class SpriteSlicer2D
{
    public static void SliceSprite(Vector3 worldStartPoint, Vector3 worldEndPoint, GameObject sprite, bool destroySlicedObjects, ref List<SpriteSlicer2DSliceInfo> slicedObjectInfo) { }

    public static void ExplodeSprite(GameObject sprite, int numCuts, float explosionForce) { }
}
