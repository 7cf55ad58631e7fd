/*
 * Fish model: the constructor names it and binds templates from the active scene object
 * BasketTypeModel/Fish; only the main color changes, which gives a light color of (0.5, 0.75,
 * 0.9).
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket {
    public class FishModel : BkModelBase
    {


        #region - Init

        public FishModel()
        {
            m_ModelNameStr = "Fish";
            FindModel(GetModelPath());
        }

        #endregion

        #region GetColor


        public override Color GetColor()
        {
            return new Color(0, 0.5f, 0.8f);
        }
        #endregion

        #region - GetModelPath

        public override string GetModelPath()
        {
            return "BasketTypeModel/Fish";
        }

        #endregion

    }
}
