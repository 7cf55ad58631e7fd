/*
 * Lays out a list of scene objects as non-overlapping circles in one plane. Pack_LL parents the
 * objects under a temporary "Pack" object and seeds each one at a stored or random position. It
 * then runs m_IterationNbr relaxation passes that push overlapping circles apart and pull every
 * circle toward a fixed point. Optionally, the group is scaled to fit the canvas bounds and
 * recentred on them, after which the objects go back to the pack's parent and the pack is
 * destroyed. The steps share m_LGOToPack and m_CurrentPack, so they only work in the order Pack_LL
 * calls them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class Packer : IPacker
{
    #region Private
    /// <summary>
    /// When null, seeding and fitting fall back to a 1x1 area around the pack's local origin.
    /// </summary>
    private BoxCollider m_Canevas;
    /// <summary>
    /// Local z given to every packed object at seeding, after the relaxation and again after
    /// unparenting.
    /// </summary>
    public float m_ZPos;
    /// <summary>
    /// Temporary parent created by InitPacking and destroyed by EndPacking; FitScale and ReCenter
    /// act through it.
    /// </summary>
    private GameObject m_CurrentPack;
    /// <summary>
    /// Half of this local size is the point every relaxation pass pulls toward. It is Vector3.one
    /// from the parameterless constructor and the collider's local size once a canvas is set.
    /// </summary>
    private Vector3 m_CSize = Vector3.zero;
    private List<GameObject> m_LGOToPack = new List<GameObject>();
    #endregion //Private
    #region Public
    /// <summary>
    /// Number of relaxation passes; zero keeps the seeded positions.
    /// </summary>
    public int m_IterationNbr = 300;
    public bool m_FitScale = true;
    public bool m_Recenter = true;
    /// <summary>
    /// Multiplier on each object's footprint before its radius is taken, so values above 1 leave
    /// more room between objects.
    /// </summary>
    public float m_SclCol = 1.0f;
    public bool m_AllowFill = true;
    public bool m_AllowReduce = true;
    /// <summary>
    /// Start positions keyed by object; objects without an entry start at random.
    /// </summary>
    private Dictionary<GameObject, Vector3> m_DPos = new Dictionary<GameObject, Vector3>();
    #endregion //Public

    #region Methods
    public Packer()
    {
        m_CSize = Vector3.one;
    }
    public Packer(BoxCollider _canevas)
    {
        SetCanevas(_canevas);
    }
    public void SetCanevas(BoxCollider _canevas)
    {
        m_Canevas = _canevas;
        m_CSize = m_Canevas.size;
    }
    /// <summary>
    /// A null _dPos clears the stored start positions. Otherwise the given dictionary itself is
    /// kept, so a later call with null clears that same dictionary.
    /// </summary>
    public void Pack(List<GameObject> _LGO, Dictionary<GameObject, Vector3> _dPos = null)
    {
        if (_dPos == null)
        {
            m_DPos.Clear();
        }
        else
        {
            m_DPos = _dPos;
        }
        Pack_LL(_LGO);
    }
    public void Pack_LL( params GameObject[] _AGO)
    {
        List<GameObject> l = _AGO.ToList();
        Pack_LL(l);
    }
    public void Pack_LL(List<GameObject> _LGO)
    {
        // An empty list does nothing, which also keeps InitPacking from reading element 0.
        if (_LGO.Count > 0)
        {
            m_LGOToPack = _LGO;
            InitPacking();
            ComputeLocalPos();
            if (m_FitScale)
            {
                FitScale();
            }
            if (m_Recenter)
            {
                ReCenter();
            }
            EndPacking();
        }
    }
    private void InitPacking()
    {
        m_CurrentPack = new GameObject("Pack");
        // The pack takes the first object's parent, or that object's scene when it has none, so
        // every object ends up there after EndPacking.
        if (m_LGOToPack[0].transform.parent != null)
        {
            m_CurrentPack.transform.parent = m_LGOToPack[0].transform.parent;
        }
        else
        {
            SceneManager.MoveGameObjectToScene(m_CurrentPack, m_LGOToPack[0].gameObject.scene);
        }
        Vector3 canevasSize = Vector3.one;
        if (m_Canevas != null)
        {
            m_CurrentPack.transform.localPosition = Vector3.zero;
            // Placing the pack at the centre of the canvas bounds makes local position zero the
            // canvas centre.
            m_CurrentPack.transform.position = m_Canevas.gameObject.BoundsCollider().center;
            m_CurrentPack.transform.localScale = Vector3.one;
            canevasSize = m_Canevas.gameObject.BoundsCollider().size;
        }
        else
        {
            m_CurrentPack.transform.localPosition = Vector3.zero;
            m_CurrentPack.transform.localScale = Vector3.one;
        }
        // Each object is reparented under the pack and seeded at its stored position or at a
        // random point in the canvas bounds. For example, a 4x2 canvas gives x in [-2, 2] and y in
        // [-1, 1].
        for (int i = 0; i < m_LGOToPack.Count; i++)
        {
            m_LGOToPack[i].transform.parent = m_CurrentPack.transform;
            Vector3 vtmp = new Vector3(UnityEngine.Random.Range(-canevasSize.x * 0.5f, canevasSize.x * 0.5f), UnityEngine.Random.Range(-canevasSize.y * 0.5f, canevasSize.y * 0.5f), 0);
            if (m_DPos.ContainsKey(m_LGOToPack[i]))
            {
                vtmp = m_DPos[m_LGOToPack[i]];
            }
            // Stored positions also get their z replaced by m_ZPos.
            vtmp.z = m_ZPos;
            m_LGOToPack[i].transform.localPosition = vtmp;
        }
    }
    /// <summary>
    /// Runs the relaxation on circle data (x, y and radius in z) built from the seeded positions,
    /// then writes the final x and y back with z set to m_ZPos; lData and m_LGOToPack share
    /// indices.
    /// </summary>
    private void ComputeLocalPos()
    {
        List<Vector3> lData = new List<Vector3>();
        lData = ComputeLData(m_LGOToPack);
        List<Vector3> ltmp = new List<Vector3>();
        for (int i = 0; i < m_IterationNbr; i++)
        {
            // Iterate edits lData in place and returns copies with z zeroed, so each valid copy
            // gets its radius back from lData before it is stored.
            ltmp = Iterate(lData, i);
            for (int j = 0; j < ltmp.Count; j++)
            {
                Vector3 vtmp = ltmp[j];
                if (isValid(vtmp))
                {
                    vtmp.z = lData[j].z;
                    lData[j] = vtmp;
                }
            }
        }
        for (int i = 0; i < lData.Count; i++)
        {
            Vector3 vtmp = lData[i];
            vtmp.z = m_ZPos;
            m_LGOToPack[i].transform.localPosition = vtmp;
        }
    }
    /// <summary>
    /// Moves every object by the offset between the pack origin and the centre of their combined
    /// render bounds, so the group's visual centre lands on the pack origin.
    /// </summary>
    private void ReCenter()
    {
        Vector3 vcenter = m_CurrentPack.BoundsRender(true).center;
        // The shift is in world units. Dividing x and y by the pack's lossy scale turns them into
        // local units after FitScale has scaled the pack, and z is left alone because EndPacking
        // overwrites it.
        Vector3 shift = m_CurrentPack.transform.position - vcenter;
        shift.x /= m_CurrentPack.transform.lossyScale.x;
        shift.y /= m_CurrentPack.transform.lossyScale.y;
        // A zero lossy scale would make the shift infinite or NaN; in that case no object moves.
        if (isValid(shift))
        {
            for (int i = 0; i < m_LGOToPack.Count; i++)
            {
                m_LGOToPack[i].transform.localPosition += shift;
            }
        }
    }
    /// <summary>
    /// Scales the pack by the smaller per-axis ratio of canvas size to group size, which keeps the
    /// aspect. Example: a 10x4 canvas and a 20x2 group give r0 = 0.5 and r1 = 2, so with
    /// m_AllowReduce d = 2 and the scale becomes 0.5. A 5x2 group gives 2 and 2, so with
    /// m_AllowFill the scale becomes 2.
    /// </summary>
    private void FitScale()
    {
        Vector3 size = m_CurrentPack.BoundsRender(true).size;
        Vector3 size1 = Vector3.one;
        if (m_Canevas != null)
        {
            size1 = m_Canevas.gameObject.BoundsCollider().size;
        }
        float r0 = size1.x / size.x;
        float r1 = size1.y / size.y;
        // d stays 1 when neither branch applies, which leaves the scale at one.
        float d = 1;
        if (m_AllowReduce)
        {
            if (r0 < 1.0f || r1 < 1.0f)
            {
                if (r0 < r1)
                {
                    d = 1.0f / r0;
                }
                else
                {
                    d = 1.0f / r1;
                }
            }
        }
        if (m_AllowFill)
        {
            if (r0 > 1.0f && r1 > 1.0f)
            {
                if (r0 < r1)
                {
                    d = 1.0f / r0;
                }
                else
                {
                    d = 1.0f / r1;
                }
            }
        }
        Vector3 vtmp = Vector3.one / d;
        // If both group sides are zero, both ratios are infinite, d becomes 0 and the infinite
        // scale is skipped here.
        if (isValid(vtmp))
        {
            m_CurrentPack.transform.localScale = vtmp;
        }
    }
    /// <summary>
    /// Reassigning the parent keeps each object's world placement, so the pack's scale and centring
    /// become part of each object's own transform before the pack is destroyed. Z is then reset to
    /// m_ZPos in the new local space.
    /// </summary>
    private void EndPacking()
    {
        Transform pParent = m_CurrentPack.transform.parent;
        for (int i = 0; i < m_LGOToPack.Count; i++)
        {
            m_LGOToPack[i].transform.parent = pParent;
            Vector3 vtmp = m_LGOToPack[i].transform.localPosition;
            vtmp.z = m_ZPos;
            m_LGOToPack[i].transform.localPosition = vtmp;
        }
        GameObject.Destroy(m_CurrentPack);
    }
    /// <summary>
    /// Gives one entry per object: x and y are its local position, and z is half the larger side of
    /// its render bounds, converted back to local size and scaled by m_SclCol. Example: bounds of
    /// 4x2 with all scales 1 and m_SclCol 1.5 give 6x3, so the radius is 3.
    /// </summary>
    private List<Vector3> ComputeLData(List<GameObject> _lgo)
    {
        List<Vector3> l_data = new List<Vector3>();
        for (int i = 0; i < _lgo.Count; i++)
        {
            Vector3 size = _lgo[i].gameObject.BoundsRender(true).size;
            size.x *= 1.0f / _lgo[i].transform.lossyScale.x;
            size.y *= 1.0f / _lgo[i].transform.lossyScale.y;
            size.x *= _lgo[i].transform.localScale.x * m_SclCol;
            size.y *= _lgo[i].transform.localScale.y * m_SclCol;
            Vector3 posa1 = _lgo[i].transform.localPosition;
            posa1.z = Mathf.Max(size.x, size.y);
            posa1.z *= 0.5f;
            l_data.Add(posa1);
        }
        return l_data;
    }
    /// <summary>
    /// One relaxation pass over the list, edited in place. Each ordered pair is checked, so every
    /// pair is handled twice, and any overlap is removed by moving both circles apart along their
    /// centre line by half the overlap each. Example: radii 1 and 1 with centres 1 apart give rmin
    /// = 2 and a push of 0.5 each, leaving them 2 apart.
    /// </summary>
    private List<Vector3> Iterate(List<Vector3> _ldata, int iterationCount)
    {
        List<Vector3> lResult = new List<Vector3>();
        List<Vector3> lPos = _ldata;
        Vector3 process = Vector3.zero;
        for (int i = 0; i < lPos.Count; i++)
        {
            for (int j = 0; j < lPos.Count; j++)
            {
                Vector3 posa1 = lPos[i];
                Vector3 posa2 = lPos[j];
                if (i != j)
                {
                    float xSep = (posa2.x) - (posa1.x);
                    float ySep = (posa2.y) - (posa1.y);
                    float rmin = posa1.z + posa2.z;
                    float distSquared = (xSep * xSep) + (ySep * ySep);
                    // The 0.01 margin leaves barely touching circles alone. Coincident centres
                    // normalise to a zero vector, so this pair does not separate them.
                    if (distSquared < ((rmin * rmin) - 0.01f))
                    {
                        process = new Vector2(xSep, ySep);
                        process.Normalize();
                        process *= (float)(((rmin) - Mathf.Sqrt(distSquared)) * 0.5f);
                        posa2.x += process.x;
                        posa2.y += process.y;
                        posa1.x -= process.x;
                        posa1.y -= process.y;
                        // Positions that would become infinite or NaN are not stored.
                        lPos[i] = isValid(posa1) ? posa1 : lPos[i];
                        lPos[j] = isValid(posa2) ? posa2 : lPos[j];
                    }
                }
            }
        }
        // Each circle is pulled toward half of m_CSize by the fraction speed, which shrinks as
        // passes go on; pass 10 removes 1% of each offset. On pass 0 speed is infinite, isValid
        // rejects the result, and that pass only separates.
        float speed = 0.1f / iterationCount;
        for (int i = 0; i < lPos.Count; i++)
        {
            Vector3 posa1 = lPos[i];
            process = new Vector2((posa1.x - (float)(m_CSize.x / 2f)), (posa1.y - (float)(m_CSize.y / 2f)));
            process *= speed;
            posa1.x -= process.x;
            posa1.y -= process.y;
            lPos[i] = isValid(posa1) ? posa1 : lPos[i];
        }
        for (int i = 0; i < lPos.Count; i++)
        {
            lResult.Add(new Vector3(lPos[i].x, lPos[i].y, 0));
        }
        return lResult;
    }
    /// <summary>
    /// False when any component is NaN or infinite; used to drop results of divisions by zero.
    /// </summary>
    private bool isValid(Vector3 _v)
    {
        bool valid = true;
        if (Single.IsInfinity(_v.x) || Single.IsInfinity(_v.y) || Single.IsInfinity(_v.z))
        {
            valid = false;
        }
        if (Single.IsNaN(_v.x) || Single.IsNaN(_v.y) || Single.IsNaN(_v.z))
        {
            valid = false;
        }
        return valid;
    }
    #endregion //Methods
}
