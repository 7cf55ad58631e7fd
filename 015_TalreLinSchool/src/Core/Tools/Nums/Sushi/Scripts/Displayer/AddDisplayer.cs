/*
 * Builds, under m_Root, a row of textured quads that draws a product as repeated addition: one
 * column per unit of _multiplicand, each _multiplier units tall, with a plus-sign quad between
 * neighbouring columns. Compute rebuilds everything from scratch on each call and then raises
 * onViewRefreshed, while Clear empties the root and raises onViewCleared. A column's height is
 * split into full parts of 10 plus a remainder part, and each part's texture is picked by its
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class AddDisplayer : SushiDisplayer
    {
        #region Inpectors vars
        [SerializeField]
        private GameObject m_Root;

        /// <summary>
        /// Indexed by part value minus one, so full parts of 10 read entry 9 and the list needs at
        /// least ten textures.
        /// </summary>
        [SerializeField]
        private List<Texture2D> m_bodiesTextures = new List<Texture2D>();

        [SerializeField]
        protected Material m_NumMat;
        [SerializeField]
        private Material m_PlusMat;

        [SerializeField]
        private Texture2D plusTexture;
        #endregion

        #region Public functions
        /// <summary>
        /// Columns sit one unit apart along x. Example: Compute(3, 4) gives four columns at x 0 to
        /// 3 and three plus signs at x 0.5, 1.5 and 2.5, each at y 1.5. A _multiplicand of zero or
        /// less leaves the root empty but still raises onViewRefreshed.
        /// </summary>
        public override void Compute(int _multiplier, int _multiplicand)
        {
            m_Root.ClearAllChild();

            for (int n = 0; n < _multiplicand; n++)
            {
                var oNewPart = CreateBody(_multiplier);
                oNewPart.transform.SetParent(m_Root.transform);
                oNewPart.transform.localScale = Vector3.one;
                oNewPart.transform.localPosition = new Vector3(n, 0, 0);

                if (n < _multiplicand - 1)
                {
                    var objPlus = CreatePlus();
                    objPlus.name = "PlusSign";
                    objPlus.transform.SetParent(m_Root.transform);
                    objPlus.transform.localScale = Vector3.one * 1.5f;
                    // Halfway between two columns at mid column height, moved slightly to negative
                    // z, with a sorting order of 1 above default-order renderers.
                    objPlus.transform.localPosition = new Vector3(n + 0.5f, _multiplier * 0.5f, -0.025f);
                    objPlus.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
                }
            }

            if (this.onViewRefreshed != null)
            {
                this.onViewRefreshed(this, _multiplier, _multiplicand);
            }
        }
        #endregion

        #region Protected functions
        protected GameObject CreatePlus()
        {
            GameObject objRslt = GameObject.CreatePrimitive(PrimitiveType.Quad);
            objRslt.DestroyAll<Collider>(true);
            var oRenderer = objRslt.GetComponent<Renderer>();

            // Built once from m_NumMat with plusTexture when none is set in the inspector, then
            // shared by every later plus sign.
            if (m_PlusMat == null)
            {
                m_PlusMat = Instantiate(m_NumMat);
                m_PlusMat.mainTexture = plusTexture;
            }

            oRenderer.material = m_PlusMat;

            return objRslt;
        }

        protected GameObject CreateBody(int _value)
        {
            GameObject objRslt = new GameObject("Body_" + _value);

            float fFloatValue = _value;
            int nTotalDecimaux;
            // The loop below treats the returned count as the number of full 10-unit parts and the
            // value left in fFloatValue as the remainder stacked on top. Example: a count of 2
            // with 3 left gives 10-high parts centred at y 5 and 15, then a 3-high part centred at
            // 21.5.
            nTotalDecimaux = AppUtils.NbrV(ref fFloatValue, 10);

            for (int n = 0; n < nTotalDecimaux; n++)
            {
                var Part = CreateBody_LL(10, m_bodiesTextures);
                Part.transform.SetParent(objRslt.transform);
                Part.transform.localScale = new Vector3(1, 10, 1);
                Part.transform.localPosition = new Vector3(0, n * 10 + 5, 0);
            }

            if (fFloatValue > 0)
            {
                var Part = CreateBody_LL((int)fFloatValue, m_bodiesTextures);
                Part.transform.SetParent(objRslt.transform);
                Part.transform.localScale = new Vector3(1, fFloatValue, 1);
                Part.transform.localPosition = new Vector3(0, nTotalDecimaux * 10 + fFloatValue * 0.5f, 0);
            }

            return objRslt;
        }

        protected GameObject CreateBody_LL(int _value, List<Texture2D> _textures)
        {
            GameObject Rslt = GameObject.CreatePrimitive(PrimitiveType.Quad);
            Rslt.DestroyAll<Collider>(true);

            UpdateRenderer(Rslt, _value, _textures);

            return Rslt;
        }

        protected void UpdateRenderer(GameObject Rslt, int _value, List<Texture2D> _textures)
        {
            var oRenderer = Rslt.GetComponent<Renderer>();
            // Each part gets its own copy of m_NumMat, so setting one part's texture leaves the
            // other parts and m_NumMat unchanged.
            oRenderer.material = Instantiate(m_NumMat);
            oRenderer.material.mainTexture = _textures[_value - 1];
        }

        public override void Clear()
        {
            m_Root.ClearAllChild();
            if (onViewCleared != null)
                onViewCleared(this);
        }
        #endregion

    }


}
