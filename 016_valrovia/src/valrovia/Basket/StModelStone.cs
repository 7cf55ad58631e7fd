/*
 * Stone model: a plain positive ones item picks between two templates, and each non-trace clone is
 * tinted by lowering one random color channel. FindModel adds the Item1Bis group after the base
 * groups, and other columns and types use the base lookup.
 */
using System;
using UnityEngine;
using DG.Tweening;
namespace VALROVIA.Basket {
    public class StModelStone : BkModelBase
    {
        /// <summary>
        /// Second column 0 template group, whose children are named as in group 1.
        /// </summary>
        protected ModelItem m_ModelItem1Bis = new ModelItem();

        #region - Init
        public StModelStone()
        {
            m_ModelNameStr = "Stone";
            FindModel(GetModelPath());
        }
        #endregion

        #region GetColor


        /// <summary>
        /// GetColorLight turns this into (0.8, 0.8, 0.8).
        /// </summary>
        public override Color GetColor()
        {
            return new Color(0.6f, 0.6f, 0.6f);
        }
        #endregion

        #region - GetModelPath

        public override string GetModelPath()
        {
            return "BasketTypeModel/Stone";
        }
        
        #endregion

        #region Model Create / getmodel
        /// <summary>
        /// Every Item1Bis child is required; a missing one throws after the base groups are already
        /// bound.
        /// </summary>
        protected override void FindModel(string _PathName)
        {
            base.FindModel(_PathName);
            GameObject goModel = GameObject.Find(_PathName);
            m_ModelItem1Bis.m_Base = goModel.transform.Find("Items/Item1Bis/Item1").gameObject;
            m_ModelItem1Bis.m_Neg = goModel.transform.Find("Items/Item1Bis/ItemNeg1").gameObject;
            m_ModelItem1Bis.m_Zero = goModel.transform.Find("Items/Item1Bis/ItemZero1").gameObject;
            m_ModelItem1Bis.m_Trace = goModel.transform.Find("Items/Item1Bis/Trace").gameObject;
            m_ModelItem1Bis.SetActiveAll(false);
        }
        protected override GameObject GetModel(int _Column, BkItemBase.ModelType _ModelType)
        {
            if(_Column != 0 || _ModelType != BkItemBase.ModelType.Positiv)
                return base.GetModel(_Column, _ModelType);

            GameObject goModel = null;
            ModelItem mi = null;

            // Range(0, 2) yields 0 or 1, so each template is chosen half the time, and GetItemSize
            // for column 0 follows the same pick.
            int pick = UnityEngine.Random.Range(0, 2);

            if(pick == 0)
                mi = m_ModelItem1;
            else
                mi = m_ModelItem1Bis;

            if (_ModelType == BkItemBase.ModelType.Positiv) goModel = mi.m_Base;
            if (_ModelType == BkItemBase.ModelType.Negativ) goModel = mi.m_Neg;
            if (_ModelType == BkItemBase.ModelType.Zero) goModel = mi.m_Zero;
            if (_ModelType == BkItemBase.ModelType.Trace) goModel = mi.m_Trace;
            if (goModel == null) Debug.Log("model non trouvé");
            return goModel;
        }

        void DecreaseOneColour(ref Color col, int which, float howMuchMin, float howMuchMax)
        {
            if (which == 0)
                col.r -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            if (which == 1)
                col.g -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            if (which == 2)
                col.b -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
        }


        /// <summary>
        /// Starts from white and lowers one channel by 0.2 to 0.4: lowering blue by 0.25 gives (1,
        /// 1, 0.75); trace clones keep their sprite color.
        /// </summary>
        protected override GameObject InstantiateModel(int _Column, BkItemBase.ModelType _ModelType)
        {
            GameObject goInstance = base.InstantiateModel(_Column, _ModelType);

            SpriteRenderer sr = goInstance.GetComponentInChildren<SpriteRenderer>();
            if (_ModelType != BkItemBase.ModelType.Trace)
            {
                Color col = Color.white;
                int whichChanged = UnityEngine.Random.Range(0, 3);
                DecreaseOneColour(ref col, whichChanged, 0.2f, 0.4f);
                sr.color = col;
            }

            return goInstance;
        }
        #endregion
    }
}
