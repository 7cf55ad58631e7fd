/*
 * Noom model bound to the active scene object BasketTypeModel/Noom, with the same main color as
 * Fish and larger items above column 0.
 */
using UnityEngine;
using DG.Tweening;

namespace VALROVIA.Basket
{
    public class NoomModel : BkModelBase
    {


        #region - Init

        public NoomModel()
        {
            m_ModelNameStr = "Noom";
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
            return "BasketTypeModel/Noom";
        }

        #endregion

        #region - Get Item Scale

        /// <summary>
        /// Columns 1 and up scale all three axes by 1.5, so (0.4, 0.4, 1) becomes (0.6, 0.6, 1.5)
        /// and the fallback (1, 1, 0) becomes (1.5, 1.5, 0); column 0 is unchanged.
        /// </summary>
        public override UnityEngine.Vector3 GetItemSize(int _Column)
        {
            Vector3 v3 = base.GetItemSize(_Column);
            if (_Column >= 1)
                v3 *= 1.5f;
            return v3;
        }

        #endregion

    }
}
