/*
 * Provides an integer 2D point with coordinate-wise equality, addition, subtraction, Euclidean
 * distance and implicit conversions to and from Vector2, plus Poly2i, a list of such points.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;



[DebuggerDisplay("P2i:({x},{y})")]
public class P2i
{
    public int x;
    public int y;

    public P2i()
    {
    }

    public P2i(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public static bool operator ==(P2i Src1, P2i Src2)
    {
        // Compares coordinates, not references.
        return (Src1.x == Src2.x) && (Src1.y == Src2.y);
    }

    public static  bool operator !=(P2i Src1, P2i Src2)
    {
        return (Src1.x != Src2.x) || (Src1.y != Src2.y);
    }

    public static P2i operator +(P2i Src1, P2i Src2)
    {
        return new P2i(Src1.x + Src2.x, Src1.y + Src2.y);
    }

    public static P2i operator -(P2i Src1, P2i Src2)
    {
        return new P2i(Src1.x - Src2.x, Src1.y - Src2.y);
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static float Distance(P2i Src1, P2i Src2)
    {
        float Dx = Src1.x - Src2.x;
        float Dy = Src1.y - Src2.y; 

        // For example, (0,0) to (3,4) gives 5.
        return Mathf.Sqrt( Dx * Dx + Dy * Dy );
    }

    public static implicit operator Vector2(P2i p)
    {
        return new Vector2(p.x, p.y);
    }

    public static implicit operator P2i(Vector2 p)
    {
        // The int cast truncates toward zero: (2.7, -1.5) becomes (2, -1).
        return new P2i((int)p.x, (int)p.y);
    }

}


public class Poly2i
{
    public List<P2i> m_LP = new List<P2i>();

    public P2i Last()
    {
        // Requires a non-empty list.
        return m_LP[m_LP.Count - 1];
    }
}
