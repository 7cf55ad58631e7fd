/*
 * FoodA model: the constructor names it and binds templates from the active scene object
 * BasketTypeModel/FoodA; its main color matches FoodB and FoodC, with a light color of (0.95,
 * 0.65, 0.65).
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket
{
    public class FoodAModel : BkModelBase
    {


        #region - Init

        public FoodAModel()
        {
            m_ModelNameStr = "FoodA";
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
            return "BasketTypeModel/FoodA";
        }

        #endregion
    }
}
