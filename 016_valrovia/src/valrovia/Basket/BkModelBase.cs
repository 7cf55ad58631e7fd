/*
 * Builds basket items from template objects that sit hidden in the scene. FindModel binds icon and
 * item templates under one root object by fixed child paths and hides them. GetModel picks a
 * template by column and model type. InstantiateModel clones that template through BkBasket2's
 * instantiator and activates the clone. CreateItem then parents the clone and fills its BkItemBase
 * fields. Subclasses supply the name, root path and colors, and may swap templates or tint clones;
 * columns 0 to 4 map to the 1, 10, 100, 1000 and 10000 groups, and missing 1000 or 10000 groups
 * fall back to the 100 group.
 */
using UnityEngine;
using DG.Tweening;
namespace VALROVIA.Basket
{
public class BkModelBase
{
    #region Vairable
    /// <summary>
    /// Copied into each item that CreateItem builds; BkModelBk looks models up by this name.
    /// </summary>
    public string m_ModelNameStr;

    /// <summary>
    /// Icon templates for each column, cloned by CreateIcon; Icon1000 and Icon10000 stay null when
    /// the scene lacks those children.
    /// </summary>
    protected GameObject    m_ModelIcon1;
    protected GameObject    m_ModelIcon10;
    protected GameObject    m_ModelIcon100;
    protected GameObject    m_ModelIcon1000;
    protected GameObject    m_ModelIcon10000;

    /// <summary>
    /// Taken from the SpriteRenderer on the Icon/Plus child, so FindModel throws if that child or
    /// component is missing.
    /// </summary>
    protected Sprite        m_SpritePlus;

    /// <summary>
    /// Template groups for columns 0 to 4, filled by FindModel; the 1000 and 10000 groups may point
    /// at the same objects as the 100 group.
    /// </summary>
    protected ModelItem     m_ModelItem1 = new ModelItem();
    protected ModelItem     m_ModelItem10 = new ModelItem();
    protected ModelItem     m_ModelItem100 = new ModelItem();
    protected ModelItem     m_ModelItem1000 = new ModelItem();
    protected ModelItem     m_ModelItem10000 = new ModelItem();

    /// <summary>
    /// Defaults for every model; TsModelCoin raises the threshold to 0.5.
    /// </summary>
    public float m_AttractionDelay = 0.01f;
    public float m_AttractionDistThreshold = 0.25f; //distnace au dela de laquelle le pop up attire le plus proche

    /// <summary>
    /// Holds one column's four templates (positive, negative, zero and trace), which GetModel
    /// selects by ModelType.
    /// </summary>
    public class ModelItem
    {
        public GameObject m_Base;
        public GameObject m_Neg;
        public GameObject m_Zero;
        public GameObject m_Trace;

        /// <summary>
        /// m_Base is used without a check and must be set; the other three are skipped when null or
        /// destroyed, through Unity's implicit bool.
        /// </summary>
        public void SetActiveAll(bool _b)
        {
            m_Base.SetActive(_b);
            if (m_Neg) m_Neg.SetActive(_b);
            if (m_Zero) m_Zero.SetActive(_b);
            if (m_Trace) m_Trace.SetActive(_b);
        }
    }
    #endregion

    #region GetColor

    public virtual Color GetColor()
    {
        return new Color(1, 0, 1);
    }
    public virtual Color GetColorBackground()
    {
        return new Color(0.92156863f,0.26666668f,0);
    }
    /// <summary>
    /// Blends the main color halfway toward white, so each channel becomes 0.5 + 0.5c: the default
    /// (1, 0, 1) gives (1, 0.5, 1), and alpha keeps what GetColor set.
    /// </summary>
    public virtual Color GetColorLight()
    {
        Color cCol = GetColor();
        float fValue = 0.5f;
        cCol.r = 1-fValue+cCol.r*fValue;
        cCol.g = 1-fValue+cCol.g*fValue;
        cCol.b = 1-fValue+cCol.b*fValue;
        return cCol;
    }

    #endregion

    #region - GetModelPath

    public virtual string GetModelPath()
    {
        return "";
    }

    #endregion

    #region Update

    #endregion

    #region Model Create / getmodel

    /// <summary>
    /// GameObject.Find only returns active objects, and each required child path calls .gameObject
    /// directly, so a missing root or child throws a NullReferenceException; only Icon1000 and
    /// Icon10000 are optional.
    /// </summary>
    protected virtual void FindModel(string _PathName)
    {
        GameObject goModel = GameObject.Find(_PathName);
        m_ModelIcon1      = goModel.transform.Find("Icon/Icon1") .gameObject;
        m_ModelIcon10     = goModel.transform.Find("Icon/Icon10") .gameObject;
        m_ModelIcon100    = goModel.transform.Find("Icon/Icon100").gameObject;
        m_ModelIcon1000   = goModel.transform.Find("Icon/Icon1000")?.gameObject;
        m_ModelIcon10000  = goModel.transform.Find("Icon/Icon10000")?.gameObject;

        m_SpritePlus      = goModel.transform.Find("Icon/Plus").GetComponent<SpriteRenderer>().sprite;

        m_ModelItem1.m_Base     = goModel.transform .Find("Items/Item1/Item1"       ).gameObject;
        m_ModelItem1.m_Neg      = goModel.transform .Find("Items/Item1/ItemNeg1"    ).gameObject;
        m_ModelItem1.m_Zero     = goModel.transform .Find("Items/Item1/ItemZero1"   ).gameObject;
        m_ModelItem1.m_Trace    = goModel.transform .Find("Items/Item1/Trace"       ).gameObject;

        m_ModelItem10.m_Base    = goModel.transform .Find("Items/Item10/Item10"     ).gameObject;
        m_ModelItem10.m_Neg     = goModel.transform .Find("Items/Item10/ItemNeg10"  ).gameObject;
        m_ModelItem10.m_Zero    = goModel.transform .Find("Items/Item10/ItemZero10" ).gameObject;
        m_ModelItem10.m_Trace   = goModel.transform .Find("Items/Item10/Trace"      ).gameObject;

        m_ModelItem100.m_Base    = goModel.transform .Find("Items/Item100/Item100"    ).gameObject;
        m_ModelItem100.m_Neg     = goModel.transform .Find("Items/Item100/ItemNeg100" ).gameObject;
        m_ModelItem100.m_Zero    = goModel.transform .Find("Items/Item100/ItemZero100").gameObject;
        m_ModelItem100.m_Trace   = goModel.transform .Find("Items/Item100/Trace"      ).gameObject;
        // Without a 1000 group, column 3 reuses the 100 group's objects, so its items look like
        // hundreds while CreateItem still values them by column 3.
        if(goModel.transform.Find("Items/Item1000/Item1000") != null)
        {
            m_ModelItem1000.m_Base    = goModel.transform.Find("Items/Item1000/Item1000"    ).gameObject;
            m_ModelItem1000.m_Neg     = goModel.transform.Find("Items/Item1000/ItemNeg1000" ).gameObject;
            m_ModelItem1000.m_Zero    = goModel.transform.Find("Items/Item1000/ItemZero1000").gameObject;
            m_ModelItem1000.m_Trace   = goModel.transform.Find("Items/Item100/Trace"        ).gameObject;
        }
        else
        {
            m_ModelItem1000.m_Base    = m_ModelItem100.m_Base;
            m_ModelItem1000.m_Neg     = m_ModelItem100.m_Neg;
            m_ModelItem1000.m_Zero    = m_ModelItem100.m_Zero;
            m_ModelItem1000.m_Trace   = m_ModelItem100.m_Trace;
        }
        if(goModel.transform.Find("Items/Item10000/Item10000") != null)
        {
            m_ModelItem10000.m_Base    = goModel.transform.Find("Items/Item10000/Item10000"    ).gameObject;
            m_ModelItem10000.m_Neg     = goModel.transform.Find("Items/Item10000/ItemNeg10000" ).gameObject;
            m_ModelItem10000.m_Zero    = goModel.transform.Find("Items/Item10000/ItemZero10000").gameObject;
            m_ModelItem10000.m_Trace   = goModel.transform.Find("Items/Item100/Trace"          ).gameObject;
        }
        else
        {
            m_ModelItem10000.m_Base    = m_ModelItem100.m_Base;
            m_ModelItem10000.m_Neg     = m_ModelItem100.m_Neg;
            m_ModelItem10000.m_Zero    = m_ModelItem100.m_Zero;
            m_ModelItem10000.m_Trace   = m_ModelItem100.m_Trace;
        }
        // Hiding the templates keeps them out of view, and InstantiateModel turns each clone back
        // on; groups that share objects are simply hidden twice.
        m_ModelItem1.SetActiveAll(false);
        m_ModelItem10.SetActiveAll(false);
        m_ModelItem100.SetActiveAll(false);
        m_ModelItem1000.SetActiveAll(false);
        m_ModelItem10000.SetActiveAll(false);
    }
    /// <summary>
    /// Returns the shared template, not a clone. The m_ModelIcon1 check reruns FindModel when the
    /// templates were never bound or, through Unity's overloaded ==, have been destroyed.
    /// </summary>
    protected virtual GameObject GetModel(int _Column,BkItemBase.ModelType  _ModelType)
    {
        if (m_ModelIcon1 == null)
        {
            FindModel(GetModelPath());
        }
        
        GameObject goModel = null;
        ModelItem mi = null;

        // Every column above 4 uses the 10000 group; a negative column leaves mi null, and the
        // ModelType lines then throw.
        if (_Column == 0) mi = m_ModelItem1;
        if (_Column == 1) mi = m_ModelItem10;
        if (_Column == 2) mi = m_ModelItem100;
        if (_Column == 3) mi = m_ModelItem1000;
        if (_Column >= 4) mi = m_ModelItem10000;
        if (_ModelType == BkItemBase.ModelType.Positiv) goModel = mi.m_Base;
        if (_ModelType == BkItemBase.ModelType.Negativ) goModel = mi.m_Neg;
        if (_ModelType == BkItemBase.ModelType.Zero)    goModel = mi.m_Zero;
        if (_ModelType == BkItemBase.ModelType.Trace)   goModel = mi.m_Trace;
        // Any other ModelType value leaves goModel null; this log is the only signal, and null is
        // returned.
        if (goModel == null) Debug.Log("model non trouvé");
        return goModel;
    }
    public Sprite GetSpritePlus()
    {
        return m_SpritePlus;
    }
    
    /// <summary>
    /// Columns 1 to 4 clone the 10 to 10000 icons, and 0 or any other value falls back to the ones
    /// icon; like GetModel, it binds the templates first if needed.
    /// </summary>
    public virtual GameObject CreateIcon(int column = 0)
    {
        if (m_ModelIcon1 == null)
            FindModel(GetModelPath());

        if(column == 1)
            return BkBasket2.Inst.instantiator.InstantiatePrefab(m_ModelIcon10);
        if (column == 2)
            return BkBasket2.Inst.instantiator.InstantiatePrefab(m_ModelIcon100);
        if (column == 3)
            return BkBasket2.Inst.instantiator.InstantiatePrefab(m_ModelIcon1000);
        if (column == 4)
            return BkBasket2.Inst.instantiator.InstantiatePrefab(m_ModelIcon10000);

        return BkBasket2.Inst.instantiator.InstantiatePrefab(m_ModelIcon1);
    }

    /// <summary>
    /// Goes through the virtual GetModel, so subclasses that pick other templates affect the clone
    /// too; SetActive is needed because FindModel hid the template.
    /// </summary>
    protected virtual GameObject InstantiateModel(int _Column , BkItemBase.ModelType _ModelType)
    {
        GameObject goOregModel = GetModel(_Column,_ModelType);
        GameObject goInstance = BkBasket2.Inst.instantiator.InstantiatePrefab(goOregModel);
        goInstance.SetActive(true);
        
        
        
        return goInstance;
    }

    /// <summary>
    /// The clone must carry a BkItemBase component, otherwise item is null and the next line
    /// throws.
    /// </summary>
    public virtual BkItemBase CreateItem(GameObject _Parent, Vector3 Pos,int _Column , BkItemBase.ModelType _ModelType)
    {
        GameObject goGO = InstantiateModel(_Column, _ModelType);
        BkItemBase item = goGO.GetComponent<BkItemBase>();
        item.m_GO = goGO;
        // The parent is set before localPosition, so Pos is taken relative to _Parent.
        item.m_GO.transform.parent = _Parent.transform;
        item.m_GO.transform.localPosition = Pos;
        item.m_Pos = Pos;
        item.m_IsInHand = false;
        item.m_Column = _Column;
        item.m_ModelType = _ModelType;
        item.m_ModelNameStr = m_ModelNameStr;
        // Value comes from the column through BkTrayMgr.ColumnBase10; Negativ flips its sign, Zero
        // forces 0, and Positiv and Trace keep it.
        item.m_Value = BkTrayMgr.ColumnBase10(_Column);
        
        if (_ModelType == BkItemBase.ModelType.Negativ) item.m_Value = -item.m_Value;
        if (_ModelType == BkItemBase.ModelType.Zero) item.m_Value = 0;

        return item;
    }
    public virtual void SetValue(BkItemBase _item, float V)
    { }

    /// <summary>
    /// Reads the Positiv template's localScale for the column; with no template it returns
    /// Vector2.one, which widens to (1, 1, 0).
    /// </summary>
    public virtual Vector3 GetItemSize(int _Column)
    {
        GameObject goModel = GetModel(_Column, BkItemBase.ModelType.Positiv);
        if (goModel == null) return Vector2.one;
        return goModel.transform.localScale;
    }

    /// <summary>
    /// The same spacing of (0.2, 0.2, 0) for every column; none of the models here overrides it.
    /// </summary>
    public virtual Vector3 GetSeparationAtScaleOne(int Column)
    {
        return new Vector3(0.2f, 0.2f, 0);
    }

    #endregion
}
}
