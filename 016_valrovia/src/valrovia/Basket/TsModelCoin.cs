/*
 * Coin model bound to the active scene object BasketTypeModel/Coin, using Gold's colors and a
 * wider attraction threshold.
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket {
    public class TsModelCoin : BkModelBase
    {


        #region - Init

        public TsModelCoin()
        {
            m_ModelNameStr = "Coin";
            FindModel(GetModelPath());
            // Set after FindModel; the threshold doubles the base default of 0.25, while the delay
            // equals the default.
            m_AttractionDelay = 0.01f;
            m_AttractionDistThreshold = 0.5f;
        }

        #endregion

        #region GetColor


        public override Color GetColor()
        {
            return new Color(1f, 0.8235294f, 0.0f);
        }

        public override Color GetColorBackground()
        {
            return new Color(1f, 0.39215687f, 0.0f);
        }

        #endregion

        #region - GetModelPath

        public override string GetModelPath()
        {
            return "BasketTypeModel/Coin";
        }

        #endregion
    }
}
