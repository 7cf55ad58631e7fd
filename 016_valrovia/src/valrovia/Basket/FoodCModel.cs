/*
 * FoodC model: the constructor names it and binds templates from the active scene object
 * BasketTypeModel/FoodC; its main color matches FoodA and FoodB, with a light color of (0.95,
 * 0.65, 0.65).
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket
{
    public class FoodCModel : BkModelBase
    {


        #region - Init

        public FoodCModel()
        {
            m_ModelNameStr = "FoodC";
            FindModel(GetModelPath());
        }

        #endregion

        #region GetColor


        public override Color GetColor()
        {
            return new Color(0.9f, 0.3f, 0.3f);
        }
        #endregion

        #region - GetModelPath

        public override string GetModelPath()
        {
            return "BasketTypeModel/FoodC";
        }

        #endregion

    }
}
