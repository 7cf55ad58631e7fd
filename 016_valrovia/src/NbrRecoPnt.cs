/*
 * Wraps a Vector2 point with an m_Used flag so the recognizer can mark which drawn points a
 * feature covers, and converts between this type, Vector2 and lists of either.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Diagnostics.DebuggerDisplay("Pnt:[{m_Pnt},{m_Used}]")]
public class NbrRecoPnt : IVec2 {
    public Vector2 m_Pnt;
    /// <summary>
    /// Starts false in every constructor; read and cleared by the recognizer's coverage measures.
    /// </summary>
    public bool m_Used;

    public NbrRecoPnt() {
        m_Pnt = new Vector2();
        m_Used = false;
    }

    public NbrRecoPnt(Vector2 _v) {
        m_Pnt = _v;
        m_Used = false;
    }

    public NbrRecoPnt(float _x, float _y) {
        m_Pnt = new Vector2(_x, _y);
        m_Used = false;
    }

    public Vector2 Vec2 { 
        get { return m_Pnt; } 
        set { m_Pnt = value; } 
    }

    public static implicit operator Vector2(NbrRecoPnt _p) {
        return (_p.m_Pnt);
    }
    /// <summary>
    /// Goes through Unity's Vector2 to Vector3 conversion, so z is 0.
    /// </summary>
    public static implicit operator Vector3(NbrRecoPnt _p) {
        return (_p.m_Pnt);
    }

    /// <summary>
    /// Each conversion builds a new object, so a point converted from Vector2 has m_Used false.
    /// </summary>
    public static implicit operator NbrRecoPnt(Vector2 _v) {
        return (new NbrRecoPnt(_v));
    }

    private static Vector2 LPntConverter(NbrRecoPnt _Pnt) {
        return ((Vector2)_Pnt);
    }

    private static List<Vector2> LLPntConverter(List<NbrRecoPnt> _LPnt) {
        return (_LPnt.ConvertAll<Vector2>(LPntConverter));
    }

    private static NbrRecoPnt LPntConverter(Vector2 _Pnt) {
        return ((NbrRecoPnt)_Pnt);
    }

    private static List<NbrRecoPnt> LLPntConverter(List<Vector2> _LPnt) {
        return (_LPnt.ConvertAll<NbrRecoPnt>(LPntConverter));
    }

    /// <summary>
    /// The getters hand out the private methods as delegates, the overload being chosen by the
    /// delegate type, for use with List.ConvertAll.
    /// </summary>
    public static Converter<NbrRecoPnt, Vector2> GetLPntToV2() {
        return (LPntConverter);
    }
    public static Converter<List<NbrRecoPnt>, List<Vector2>> GetLLPntToV2() {
        return (LLPntConverter);
    }
    public static Converter<Vector2, NbrRecoPnt> GetLV2ToPnt() {
        return (LPntConverter);
    }
    public static Converter<List<Vector2>, List<NbrRecoPnt>> GetLLV2ToPnt() {
        return (LLPntConverter);
    }

}
