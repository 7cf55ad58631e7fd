/*
 * Candy model: a plain positive ones item picks one of seven templates at random, and each clone
 * gets a random tint. FindModel binds the base groups, then six more groups, Item2 to Item7, under
 * the same root. GetModel sends every other column or type to the base lookup. InstantiateModel
 * lowers one color channel on the first sprite of each non-trace clone, so candies of the same
 * column can differ in both shape and shade.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket {
    public class CandyModel : BkModelBase
    {
        /// <summary>
        /// Extra column 0 variants; inside each group the children are named as in group 1: Item1,
        /// ItemNeg1, ItemZero1 and Trace.
        /// </summary>
        protected ModelItem m_ModelItem2 = new ModelItem();
        protected ModelItem m_ModelItem3 = new ModelItem();
        protected ModelItem m_ModelItem4 = new ModelItem();
        protected ModelItem m_ModelItem5 = new ModelItem();
        protected ModelItem m_ModelItem6 = new ModelItem();
        protected ModelItem m_ModelItem7 = new ModelItem();



        #region - Init

        /// <summary>
        /// FindModel is virtual, so the override below runs here; the extra groups already exist
        /// because field initializers run before this body.
        /// </summary>
        public CandyModel()
        {
            m_ModelNameStr = "Candy";
            FindModel(GetModelPath());
        }

        #endregion

        #region GetColor


        /// <summary>
        /// GetColorLight turns this into (0.975, 0.625, 0.825); the per-clone tint does not use it.
        /// </summary>
        public override Color GetColor()
        {
            return new Color(0.95f, 0.25f, 0.65f);
        }
        #endregion

        #region - GetModelPath

        public override string GetModelPath()
        {
            return "BasketTypeModel/Candy";
        }

        #endregion

        #region Update


        #endregion

        #region Model Create / getmodel
        /// <summary>
        /// base.FindModel runs first and throws on a missing root; the root is then looked up again
        /// by the same path, and every variant child is required.
        /// </summary>
        protected override void FindModel(string _PathName)
        {
            base.FindModel(_PathName);
            GameObject goModel = GameObject.Find(_PathName);
            m_ModelItem2.m_Base = goModel.transform.Find("Items/Item2/Item1").gameObject;
            m_ModelItem2.m_Neg = goModel.transform.Find("Items/Item2/ItemNeg1").gameObject;
            m_ModelItem2.m_Zero = goModel.transform.Find("Items/Item2/ItemZero1").gameObject;
            m_ModelItem2.m_Trace = goModel.transform.Find("Items/Item2/Trace").gameObject;
            m_ModelItem2.SetActiveAll(false);
            m_ModelItem3.m_Base = goModel.transform.Find("Items/Item3/Item1").gameObject;
            m_ModelItem3.m_Neg = goModel.transform.Find("Items/Item3/ItemNeg1").gameObject;
            m_ModelItem3.m_Zero = goModel.transform.Find("Items/Item3/ItemZero1").gameObject;
            m_ModelItem3.m_Trace = goModel.transform.Find("Items/Item3/Trace").gameObject;
            m_ModelItem3.SetActiveAll(false);
            m_ModelItem4.m_Base = goModel.transform.Find("Items/Item4/Item1").gameObject;
            m_ModelItem4.m_Neg = goModel.transform.Find("Items/Item4/ItemNeg1").gameObject;
            m_ModelItem4.m_Zero = goModel.transform.Find("Items/Item4/ItemZero1").gameObject;
            m_ModelItem4.m_Trace = goModel.transform.Find("Items/Item4/Trace").gameObject;
            m_ModelItem4.SetActiveAll(false);
            m_ModelItem5.m_Base = goModel.transform.Find("Items/Item5/Item1").gameObject;
            m_ModelItem5.m_Neg = goModel.transform.Find("Items/Item5/ItemNeg1").gameObject;
            m_ModelItem5.m_Zero = goModel.transform.Find("Items/Item5/ItemZero1").gameObject;
            m_ModelItem5.m_Trace = goModel.transform.Find("Items/Item5/Trace").gameObject;
            m_ModelItem5.SetActiveAll(false);
            m_ModelItem6.m_Base = goModel.transform.Find("Items/Item6/Item1").gameObject;
            m_ModelItem6.m_Neg = goModel.transform.Find("Items/Item6/ItemNeg1").gameObject;
            m_ModelItem6.m_Zero = goModel.transform.Find("Items/Item6/ItemZero1").gameObject;
            m_ModelItem6.m_Trace = goModel.transform.Find("Items/Item6/Trace").gameObject;
            m_ModelItem6.SetActiveAll(false);
            m_ModelItem7.m_Base = goModel.transform.Find("Items/Item7/Item1").gameObject;
            m_ModelItem7.m_Neg = goModel.transform.Find("Items/Item7/ItemNeg1").gameObject;
            m_ModelItem7.m_Zero = goModel.transform.Find("Items/Item7/ItemZero1").gameObject;
            m_ModelItem7.m_Trace = goModel.transform.Find("Items/Item7/Trace").gameObject;
            m_ModelItem7.SetActiveAll(false);

        }
        /// <summary>
        /// GetItemSize also calls this, so the size for column 0 comes from a freshly picked
        /// variant on each call.
        /// </summary>
        protected override GameObject GetModel(int _Column, BkItemBase.ModelType _ModelType)
        {
            // Only column 0 positive requests are randomized; negatives, zeros, traces and higher
            // columns use the base groups.
            if (_Column != 0 || _ModelType != BkItemBase.ModelType.Positiv)
                return base.GetModel(_Column, _ModelType);

            GameObject goModel = null;
            ModelItem mi = null;

            // The integer overload excludes its maximum, so pick runs from 1 to 7, each with
            // chance 1/7, and the switch always sets mi.
            int pick = UnityEngine.Random.Range(1, 8);

            switch (pick)
            {
                case 1:
                    mi = m_ModelItem1;
                    break;
                case 2:
                    mi = m_ModelItem2;
                    break;
                case 3:
                    mi = m_ModelItem3;
                    break;
                case 4:
                    mi = m_ModelItem4;
                    break;
                case 5:
                    mi = m_ModelItem5;
                    break;
                case 6:
                    mi = m_ModelItem6;
                    break;
                case 7:
                    mi = m_ModelItem7;
                    break;
            }

            // Past the guard the type is always Positiv, so the variant's m_Base is what gets
            // returned.
            if (_ModelType == BkItemBase.ModelType.Positiv) goModel = mi.m_Base;
            if (_ModelType == BkItemBase.ModelType.Negativ) goModel = mi.m_Neg;
            if (_ModelType == BkItemBase.ModelType.Zero) goModel = mi.m_Zero;
            if (_ModelType == BkItemBase.ModelType.Trace) goModel = mi.m_Trace;
            if (goModel == null) Debug.Log("model non trouvé");
            return goModel;
        }

        /// <summary>
        /// Lowers channel 0, 1 or 2 (r, g or b) by a random amount within the given range; any
        /// other index leaves col unchanged.
        /// </summary>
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
        /// Tinting follows the base clone, which is already active, so GetComponentInChildren finds
        /// its sprite; a non-trace clone without a SpriteRenderer leaves sr null and the assignment
        /// throws.
        /// </summary>
        protected override GameObject InstantiateModel(int _Column, BkItemBase.ModelType _ModelType)
        {
            GameObject goInstance = base.InstantiateModel(_Column, _ModelType);

            SpriteRenderer sr = goInstance.GetComponentInChildren<SpriteRenderer>();
            if(_ModelType != BkItemBase.ModelType.Trace)
            {
                Color col = Color.white;
                // Range(0, 3) gives 0 to 2, so exactly one channel drops and ends between 0.6 and
                // 0.8; lowering green by 0.3 turns white into (1, 0.7, 1).
                int whichChanged = UnityEngine.Random.Range(0, 3);
                DecreaseOneColour(ref col, whichChanged, 0.2f, 0.4f);
                sr.color = col;
            }

            return goInstance;
        }
        #endregion



        #region Get Modele Information





        #endregion
    }
}
