/*
 * Checks and fills the bar models built in this quiz. ModelIsRight decides whether a set of placed
 * valuables forms an acceptable model. AddModel then adds a rod showing the model's sum or
 * difference where the missing part belongs, and keeps the model as m_CurrentModel. ValidModel,
 * called by the quiz on OK, freezes that model's valuables and replaces the rod with an answer
 * slot of the same size and place.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.NoomModelIntro_Quiz.Scripts
{
  public class ModelMgrIntro : ModelMgrBase
  {
    [SerializeField] private PointiRodDsp m_PointiDspPrefab;
    [SerializeField] private SlotPointi m_SlotPointiPrefab;

    /// <summary>
    /// Last model added; read by the quiz and by ValidModel.
    /// </summary>
    public ModelBase m_CurrentModel;
    /// <summary>
    /// Rod made by FillModel for the current model; destroyed by RemoveModel or ValidModel.
    /// </summary>
    private PointiRodDsp m_CurrentPointi;

    public bool m_Addition = true;
    public bool m_Soustraction = true;

    /// <summary>
    /// Two valuables in two columns of unequal sum are right if their bottoms or tops fall in the
    /// same whole unit of height; for example, bars standing at y 0.2 and 0.8 both floor to 0. Two
    /// valuables in one column are right, while equal columns or any other count are wrong.
    /// </summary>
    protected override bool ModelIsRight(List<ValuableBase> _lVlb)
    {
      bool bRight = false;
      var dCol = ModelUtils.ComputeDCol(_lVlb);
      var lIdx = ModelUtils.GetLColIdx(dCol);

      if (_lVlb.Count == 2)
      {
        if (lIdx.Count == 2)
        {
          int valueLeft = ModelUtils.SumLVlb(dCol[lIdx[0]]);
          int valueRight = ModelUtils.SumLVlb(dCol[lIdx[1]]);
          var vlbRight = dCol[lIdx[1]][dCol[lIdx[1]].Count - 1];
          var vlbLeft = dCol[lIdx[0]][dCol[lIdx[0]].Count - 1];

          if (valueRight != valueLeft)
          {
            var p = dCol[lIdx[0]][0].transform.position;
            var p2 = dCol[lIdx[1]][0].transform.position;
            // A column's top is its last valuable's position raised by its Value, so a piece's
            // height equals its value.
            var eLeft = vlbLeft.transform.position + new Vector3(0, vlbLeft.Value, 0);
            var eRight = vlbRight.transform.position + new Vector3(0, vlbRight.Value, 0);
            bRight |= Mathf.FloorToInt(p.y) == Mathf.FloorToInt(p2.y);
            bRight |= Mathf.FloorToInt(eLeft.y) == Mathf.FloorToInt(eRight.y);
          }
        }
        else bRight = true;
      }
      if (bRight)
      {
        // ModelPointi pieces are removed from the caller's list, while the column count is
        // recomputed from the copy taken before removal.
        var lVlbCopy = new List<ValuableBase>(_lVlb);
        _lVlb.RemoveAll(x => x is ModelPointi);

        dCol = ModelUtils.ComputeDCol(lVlbCopy);
        lIdx = ModelUtils.GetLColIdx(dCol);

        // With only addition, one stacked column is required, and with only subtraction, two; with
        // both flags or neither, the earlier result stands.
        if (m_Addition && !m_Soustraction)
        {
          bRight = lIdx.Count == 1;
        }
        else if (m_Soustraction && !m_Addition)
        {
          bRight = lIdx.Count == 2;
        }
      }
      return bRight;
    }

    protected override void AddModel(TalreLin.School.Core.Tools.Model.ModelBase _md)
    {
      base.AddModel(_md);
      FillModel(_md);
      // The rod is built before m_CurrentModel changes.
      m_CurrentModel = _md;
    }

    protected override void RemoveModel(TalreLin.School.Core.Tools.Model.ModelBase _md)
    {
      base.RemoveModel(_md);

      if (m_CurrentPointi != null)
      {
        Destroy(m_CurrentPointi.gameObject);
      }
    }

    /// <summary>
    /// One column gives the column sum, placed one unit right of its first valuable. Two columns
    /// give the difference, placed on the shorter column's first valuable: left 5 and right 3 with
    /// bottoms at y 0 gives size 2 at y 3, and with only the tops aligned it takes the longer
    /// column's bottom y. Equal columns or other counts leave size 0 at the origin.
    /// </summary>
    void FillModel(ModelBase _model)
    {
      var dCol = _model.DCol;
      var lKeys = _model.LKeys;

      var p = instantiator.InstantiatePrefabForComponent<PointiRodDsp>(m_PointiDspPrefab);
      m_CurrentPointi = p;

      // ADD
      int sum = 0;
      Vector3 pos = Vector3.zero;
      if (lKeys.Count == 1)
      {
        sum = ModelUtils.SumLVlb(dCol[lKeys[0]]);
        pos = dCol[lKeys[0]][0].transform.position;
        pos.x++;
      }
      //SOUSTRACTION
      else if (lKeys.Count == 2)
      {
        int valueLeft = ModelUtils.SumLVlb(dCol[lKeys[0]]);
        int valueRight = ModelUtils.SumLVlb(dCol[lKeys[1]]);
        var vlbRight = dCol[lKeys[1]][dCol[lKeys[1]].Count - 1];
        var vlbLeft = dCol[lKeys[0]][dCol[lKeys[0]].Count - 1];

        var eLeft = vlbLeft.transform.position + new Vector3(0, vlbLeft.Value, 0);
        var eRight = vlbRight.transform.position + new Vector3(0, vlbRight.Value, 0);
        var pLeft = dCol[lKeys[0]][0].transform.position;
        var pRight = dCol[lKeys[1]][0].transform.position;

        //ON A GARDE LA COLONNE DE GAUCHE
        if (valueRight < valueLeft)
        {
          sum = ModelUtils.SumLVlb(dCol[lKeys[0]]) - ModelUtils.SumLVlb(dCol[lKeys[1]]);
          pos = dCol[lKeys[1]][0].transform.position;
          if (Mathf.FloorToInt(pLeft.y) == Mathf.FloorToInt(pRight.y))
          {
            pos.y += ModelUtils.SumLVlb(dCol[lKeys[1]]); ;
          }
          else if (Mathf.FloorToInt(eLeft.y) == Mathf.FloorToInt(eRight.y))
          {
            pos.y = pLeft.y;
          }
        }
        else if (valueLeft < valueRight)
        {
          sum = ModelUtils.SumLVlb(dCol[lKeys[1]]) - ModelUtils.SumLVlb(dCol[lKeys[0]]);
          pos = dCol[lKeys[0]][0].transform.position;
          if (Mathf.FloorToInt(pLeft.y) == Mathf.FloorToInt(pRight.y))
          {
            pos.y += ModelUtils.SumLVlb(dCol[lKeys[0]]);
          }
          else if (Mathf.FloorToInt(eLeft.y) == Mathf.FloorToInt(eRight.y))
          {
            pos.y = pRight.y;
          }
        }
      }

      p.SetSize(sum);
      p.transform.position = pos;
    }

    /// <summary>
    /// Needs a rod from FillModel. Each valuable is parented to the model and loses its
    /// BoxColliders and Rigidbodies, so it stays with the model and leaves physics. A SlotPointi of
    /// the rod's size then takes the rod's place under the model, and the rod is destroyed.
    /// </summary>
    public SlotPointi ValidModel()
    {
      var lVlb = m_CurrentModel.LVbl;

      for (int i = 0; i < lVlb.Count; i++)
      {
        lVlb[i].transform.parent = m_CurrentModel.transform;
        lVlb[i].gameObject.DestroyAll<BoxCollider>();
        lVlb[i].gameObject.DestroyAll<Rigidbody>();
      }
      var s = instantiator.InstantiatePrefabForComponent<SlotPointi>(m_SlotPointiPrefab);
      // Answer pieces for the slot come from NumsModel, the same name the quiz uses for its
      // numbers.
      s.m_NumsPrefab = "NumsModel";
      s.SetValue((int)m_CurrentPointi.Size, -1);
      s.transform.position = m_CurrentPointi.transform.position;
      s.transform.parent = m_CurrentModel.transform;

      Destroy(m_CurrentPointi.gameObject);

      return s;
    }
  }
}
