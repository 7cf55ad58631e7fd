/*
 * Declares a two-dimensional vector property that can be read and written.
 */
using UnityEngine;

public interface IVec2
{
    Vector2 Vec2 { get; set; }
}
