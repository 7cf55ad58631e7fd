/*
 * Inspector-facing wrapper that owns one Packer and copies its own settings into it on each Pack
 * call before delegating, so inspector edits apply on the next call.
 */
using System.Collections.Generic;
using UnityEngine;


public class PackerMnh: MonoBehaviour, IPacker
{
    #region Public
    public BoxCollider m_BxCld;
    public float m_Zpos;
    public void Pack(List<GameObject> _LGO, Dictionary<GameObject, Vector3> _dPos = null)
    {
        // m_BxCld must be assigned, as SetCanevas reads its size.
        m_Pck.SetCanevas(m_BxCld);
        m_Pck.m_AllowFill = m_AllowFill;
        m_Pck.m_AllowReduce = m_AllowReduce;
        m_Pck.m_Recenter = m_Recenter;
        m_Pck.m_FitScale = m_FitScale;
        m_Pck.m_IterationNbr = m_IterationNbr;
        m_Pck.m_SclCol = m_SclCol;
        m_Pck.m_ZPos = m_Zpos;
        m_Pck.Pack(_LGO, _dPos);
    }
    public bool m_AllowReduce = true;
    public bool m_AllowFill = true;
    public bool m_Recenter = true;
    public bool m_FitScale = true;
    public int m_IterationNbr = 10;
    public float m_SclCol = 1.0f;
    #endregion //Public


    #region Private
    Packer m_Pck = new Packer();

    #endregion //Private
}
