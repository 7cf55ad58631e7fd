/*
 * Draws a product as a grid of textured quads, one column per unit of the multiplicand, each
 * column as tall as the multiplier, and marks every tenth boundary (and optionally every fifth)
 * with guide lines. Compute rebuilds everything under m_Root, places the result text at the right
 * edge, shows the dimension texts and then raises onViewRefreshed. Clear removes the children and
 * hides the text objects before raising onViewCleared. Subclasses reuse CreateGuidelines and
 * ShowDimensionTexts with the same layout: columns centred on integer x, rows starting at y = 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class BlockDisplayer : SushiDisplayer
    {
        #region FIELDS
        /// <summary>
        /// Parent of all generated quads and guide lines; each child is given its layer.
        /// </summary>
        [SerializeField] protected GameObject m_Root;
        [SerializeField] protected Material  m_NumMat;

        [SerializeField] private Texture2D   blockTexture;
        [SerializeField] private Transform   canvasTransform;

        [SerializeField] private Text                            textValue;
        [SerializeField] private SushiBlockDisplayerDimensionsText horizontalDimensionText;
        [SerializeField] private SushiBlockDisplayerDimensionsText verticalDimensionText;

        /// <summary>
        /// Guide line prefabs: V ones mark column boundaries and H ones row boundaries, with 5 and
        /// 10 giving the step they mark.
        /// </summary>
        [SerializeField] private SpriteRenderer                  repere5PrefabV;
        [SerializeField] private SpriteRenderer                  repere5PrefabH;
        [SerializeField] private SpriteRenderer                  repere10PrefabV;
        [SerializeField] private SpriteRenderer                  repere10PrefabH;
        [SerializeField] private bool                            use5Guidelines = false;
        #endregion // FIELDS

        /// <inheritdoc />
        public override void Compute(int _multiplier, int _multiplicand)
        {
            m_Root.ClearAllChild();
            // Column i is a quad of height _multiplier centred at x = i, y = _multiplier/2, so it
            // spans y 0 to _multiplier. For 3 × 4 this gives four columns, each 3 tall, centred at
            // x 0 to 3.
            for (int i = 0; i < _multiplicand; ++i)
            {
                var unit = this.CreateBody(_multiplier);
                unit.transform.SetParent(m_Root.transform);
                unit.layer = m_Root.layer;
                unit.transform.localScale = new Vector3(1, _multiplier, 1);
                unit.transform.localPosition = new Vector3(i, _multiplier*0.5f, 0);
            }

            this.CreateGuidelines(_multiplier, _multiplicand);

            if (canvasTransform != null)
            {
                canvasTransform.gameObject.SetActive(true);
                // Columns are one unit wide around integer x, so multiplicand - 0.5 is the right
                // edge of the grid. The text shows the product, 12 for 3 × 4.
                canvasTransform.transform.localPosition = new Vector3(_multiplicand - 0.5f, 0, 0);
                textValue.text = (_multiplier * _multiplicand).ToString();
            }

            ShowDimensionTexts(_multiplier, _multiplicand);

            if (onViewRefreshed != null) onViewRefreshed(this, _multiplier, _multiplicand);
        }

        protected void ShowDimensionTexts(int _multiplier, int _multiplicand)
        {
            if(horizontalDimensionText != null) 
            {
                horizontalDimensionText.gameObject.SetActive(true);
                horizontalDimensionText.SetValues(_multiplier, _multiplicand);
            }

            if(verticalDimensionText != null)
            {
                verticalDimensionText.gameObject.SetActive(true);
                verticalDimensionText.SetValues(_multiplier, _multiplicand);
            }
        }

        /// <summary>
        /// Lines go only on interior boundaries, because i and j stay below the counts. For a
        /// multiplicand of 23, vertical ten-lines go at x 9.5 and 19.5, and with use5Guidelines
        /// five-lines go at 4.5 and 14.5; a multiplicand of exactly 10 gets no line. Horizontal
        /// lines go at y = j because rows begin at 0. The z of -0.1 places the lines in front of
        /// the blocks, and five-lines are drawn wider (0.25) than ten-lines (0.1).
        /// </summary>
        protected void CreateGuidelines(int _multiplier, int _multiplicand)
        {
            for (int i = 0; i < _multiplicand; i++)
            {
                if (use5Guidelines && i >= 5 && (i % 5 == 0) && (i % 10 != 0))
                {
                    SpriteRenderer sr = GameObject.Instantiate( repere5PrefabV);
                    sr.transform.SetParent(m_Root.transform);
                    sr.gameObject.layer = m_Root.layer;
                    sr.transform.localScale = Vector3.one;
                    sr.transform.localPosition = new Vector3(i-0.5f, 0, -0.1f);
                    sr.size = new Vector2(0.25f, _multiplier);
                }
                if (i >= 10 && (i % 10 == 0))
                {
                    SpriteRenderer sr = GameObject.Instantiate(repere10PrefabV);
                    sr.transform.SetParent(m_Root.transform);
                    sr.gameObject.layer = m_Root.layer;
                    sr.transform.localScale = Vector3.one;
                    sr.transform.localPosition = new Vector3(i - 0.5f, 0, -0.1f);
                    sr.size = new Vector2(0.1f, _multiplier);
                }
            }

            for (int j = 0; j < _multiplier; j++)
            {
                if (use5Guidelines && j >= 5 && (j % 5 == 0) && (j % 10 != 0))
                {
                    SpriteRenderer sr = GameObject.Instantiate(repere5PrefabH);
                    sr.transform.SetParent(m_Root.transform);
                    sr.gameObject.layer = m_Root.layer;
                    sr.transform.localScale = Vector3.one;
                    sr.transform.localPosition = new Vector3(-0.5f, j, -0.1f);
                    sr.size = new Vector2(_multiplicand, 0.25f);
                }
                if (j >= 10 && (j % 10 == 0))
                {
                    SpriteRenderer sr = GameObject.Instantiate(repere10PrefabH);
                    sr.transform.SetParent(m_Root.transform);
                    sr.gameObject.layer = m_Root.layer;
                    sr.transform.localScale = Vector3.one;
                    sr.transform.localPosition = new Vector3(- 0.5f, j, -0.1f);
                    sr.size = new Vector2(_multiplicand, 0.1f);
                }
            }
}

        /// <summary>
        /// Builds one column quad. DestroyAll&lt;Collider&gt; is called on it, and its renderer
        /// gets its own copy of m_NumMat, so the texture scale of (1, _value) tiles blockTexture
        /// once per unit of height without changing the shared material.
        /// </summary>
        protected GameObject CreateBody(int _value)
        {
            var Rslt = GameObject.CreatePrimitive(PrimitiveType.Quad);
            Rslt.name = "Block_" + _value;
            Rslt.DestroyAll<Collider>();
            var Renderer = Rslt.GetComponent<Renderer>();
            Renderer.material = Object.Instantiate(m_NumMat);
            Renderer.material.mainTexture = blockTexture;
            Renderer.material.mainTextureScale = new Vector2(1, _value);

            return Rslt;
        }

        /// <summary>
        /// Hides the result text and the dimension texts that Compute shows, then raises
        /// onViewCleared; DotsDisplayer also runs this through base.Clear.
        /// </summary>
        public override void Clear()
        {
            m_Root.ClearAllChild();

            if (horizontalDimensionText != null) 
            {
                horizontalDimensionText.gameObject.SetActive(false);
            }

            if (verticalDimensionText != null)
            {
                verticalDimensionText.gameObject.SetActive(false);
            }

            if (canvasTransform != null) 
            {
                canvasTransform.gameObject.SetActive(false);
            }

            if (onViewCleared != null) onViewCleared(this);
        }
    }
}
