// Stand-in for the Sprite Slicer 2D asset: slicing a sprite along a line into pieces, and exploding a sprite into pieces.
// Written for this project from its callers (015 SliceNumbers_Quiz Sliceable, which opens the sticker packs too).
// SliceSprite cuts the polygon of the sprite's PolygonCollider2D along the line when the cut goes across it (both ends
// outside, the outline crossed): two pieces beside the sprite (same parent and transform), each with its polygon
// collider, mesh renderer (the sprite's material colour), kinematic body and the SlicedSprite marker; the sprite is
// hidden, or destroyed when asked. Nothing is drawn. Explosions leave the sprite whole.
using System.Collections.Generic;
using UnityEngine;

public static partial class SpriteSlicer2D
{
    public static void SliceSprite(Vector3 worldStartPoint, Vector3 worldEndPoint, GameObject sprite, bool destroySlicedObjects, ref List<SpriteSlicer2DSliceInfo> slicedObjectInfo)
    {
        var collider = sprite.GetComponent<PolygonCollider2D>();
        if (collider == null || collider.OverlapPoint(worldStartPoint) || collider.OverlapPoint(worldEndPoint)) return;
        var points = collider.points;
        Vector2 start = sprite.transform.InverseTransformPoint(worldStartPoint), end = sprite.transform.InverseTransformPoint(worldEndPoint);
        var crossings = new List<Vector2>();
        for (int i = 0; i < points.Length; i++)
            if (Intersect(start, end, points[i], points[(i + 1) % points.Length], out var crossing)) crossings.Add(crossing);
        if (crossings.Count < 2) return;
        crossings.Sort((a, b) => (a - start).sqrMagnitude.CompareTo((b - start).sqrMagnitude));

        var info = new SpriteSlicer2DSliceInfo
        {
            SlicedObject = sprite,
            SliceEnterWorldPosition = sprite.transform.TransformPoint(crossings[0]),
            SliceExitWorldPosition = sprite.transform.TransformPoint(crossings[crossings.Count - 1]),
        };
        foreach (var side in new[] { 1f, -1f })
            info.ChildObjects.Add(Piece(sprite, Clip(points, start, end, side), info.ChildObjects.Count));
        slicedObjectInfo.Add(info);
        if (destroySlicedObjects) Object.Destroy(sprite);
        else sprite.SetActive(false);
    }

    public static void ExplodeSprite(GameObject sprite, int numCuts, float explosionForce) { }

    /// <summary>The part of the polygon on one side of the line (Sutherland-Hodgman against a half-plane).</summary>
    static Vector2[] Clip(Vector2[] points, Vector2 a, Vector2 b, float side)
    {
        var kept = new List<Vector2>();
        bool Inside(Vector2 p) => side * ((b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x)) >= 0f;
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 current = points[i], next = points[(i + 1) % points.Length];
            if (Inside(current)) kept.Add(current);
            if (Inside(current) != Inside(next))
            {
                Vector2 d = next - current, line = b - a;
                var t = ((a.x - current.x) * line.y - (a.y - current.y) * line.x) / (d.x * line.y - d.y * line.x);
                kept.Add(current + d * t);
            }
        }
        return kept.ToArray();
    }

    /// <summary>Where segment p1-p2 crosses segment q1-q2, if it does.</summary>
    static bool Intersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2, out Vector2 point)
    {
        Vector2 r = p2 - p1, s = q2 - q1;
        var denominator = r.x * s.y - r.y * s.x;
        point = default;
        if (Mathf.Approximately(denominator, 0f)) return false;
        var t = ((q1.x - p1.x) * s.y - (q1.y - p1.y) * s.x) / denominator;
        var u = ((q1.x - p1.x) * r.y - (q1.y - p1.y) * r.x) / denominator;
        if (t < 0f || t > 1f || u < 0f || u >= 1f) return false;
        point = p1 + r * t;
        return true;
    }

    static GameObject Piece(GameObject sprite, Vector2[] polygon, int index)
    {
        var piece = new GameObject(sprite.name + "_" + index);
        piece.layer = sprite.layer;
        piece.transform.SetParent(sprite.transform.parent, false);
        piece.transform.localPosition = sprite.transform.localPosition;
        piece.transform.localRotation = sprite.transform.localRotation;
        piece.transform.localScale = sprite.transform.localScale;
        piece.AddComponent<PolygonCollider2D>().points = polygon;
        var renderer = piece.AddComponent<MeshRenderer>();
        var source = sprite.GetComponent<Renderer>();
        if (source != null) renderer.material.color = source.material.color;
        piece.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        piece.AddComponent<SlicedSprite>();
        return piece;
    }
}
