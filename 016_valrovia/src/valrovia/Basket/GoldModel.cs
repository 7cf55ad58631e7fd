/*
 * Gold model bound to the active scene object BasketTypeModel/Gold when it is constructed; it
 * overrides both the main color and the background color.
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket
{
    public class GoldModel : BkModelBase
    {


        #region - Init

        public GoldModel()
        {
            m_ModelNameStr = "Gold";
            FindModel(GetModelPath());
        }

        #endregion

        #region GetColor


        /// <summary>
        /// GetColorLight turns this into about (1, 0.912, 0.5).
        /// </summary>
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
            return "BasketTypeModel/Gold";
        }

        #endregion

    }
}
