/*
 * PlaceValue model: the constructor names it and binds templates from the active scene object
 * BasketTypeModel/PlaceValue; its color matches Fish and Noom, with a light color of (0.5, 0.75,
 * 0.9).
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket
{
    public class PlaceValueModel : BkModelBase
    {


        #region - Init

        public PlaceValueModel()
        {
            m_ModelNameStr = "PlaceValue";
            FindModel(GetModelPath());
        }

        #endregion

        #region GetColor


        public override Color GetColor()
        {
            return new Color(0f, 0.5f, 0.8f);
        }
        #endregion

        #region - GetModelPath

        public override string GetModelPath()
        {
            return "BasketTypeModel/PlaceValue";
        }

        #endregion
    }
}
