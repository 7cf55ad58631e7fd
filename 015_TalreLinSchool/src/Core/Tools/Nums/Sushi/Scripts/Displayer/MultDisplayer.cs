/*
 * Builds a sushi picture of a product from textured quads under m_Root: a body made of horizontal
 * slices, a belt across it sized to the multiplicand, and a head on top chosen by what remains of
 * the multiplier. Compute rebuilds all three parts, gives them sorting orders 0, 1 and 2 so the
 * head draws over the belt and the belt over the body, then raises onViewRefreshed. Lengths above
 * ten are split into full pieces of ten plus a remainder piece, using the count and remainder that
 * NbrV yields. Textures are picked by piece length from lists indexed by length minus one.
 */
using TalreLin.School.Activities.Time_Sandbox;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class MultDisplayer : SushiDisplayer
    {
        /// <summary>
        /// Texture lists are indexed by piece length minus one, so each list needs an entry for
        /// every length from 1 to 10 that is drawn.
        /// </summary>
        [SerializeField] List<Texture2D> m_bodiesTextures = new List<Texture2D>();
        [SerializeField] private List<Texture2D>   m_headTextures    = new List<Texture2D>();
        [SerializeField] private List<Texture2D>   m_slicedBodyTexturesD = new List<Texture2D>();
        [SerializeField] private List<Texture2D>   m_slicedBodyTexturesG = new List<Texture2D>();
        [SerializeField] private List<Texture2D>   m_slicedBodyTexturesM = new List<Texture2D>();
        [SerializeField] private Texture2D         m_beltTexture;
        [SerializeField] private Texture2D         m_beltTextureSquare;
        [SerializeField] private Texture2D         m_beltTextureSquareBlack;

        [SerializeField] private GameObject    m_Root;
        [SerializeField] protected Material    m_NumMat;
        [SerializeField] protected Material    m_BeltMat;

        /// <summary>
        /// Belt tint per remainder length, indexed 0 to 10.
        /// </summary>
        private readonly string[] beltColors = new string[] { "000000ff", "8366b9ff", "ffb400ff", "ff0000ff", "8eb200ff", "bab4aeff", "ff6000ff", "00a8ffff", "ff7dd3ff", "8f5449ff", "000000ff" };

        private GameObject multiplicand;
        private GameObject body;
        private GameObject head;
        /// <summary>
        /// These expose the parts built by the latest Compute; each call replaces them.
        /// </summary>
        public GameObject Multiplicand { get => multiplicand; }
        public GameObject Body { get => body; }
        public GameObject Head { get => head; }

        public override void    Compute(int _multiplier, int _multiplicand)
        {
            m_Root.ClearAllChild();
            body = this.CreateSlicedBody(_multiplier, _multiplicand);
            body.transform.SetParent(m_Root.transform);
            body.transform.localScale = Vector3.one;
            body.transform.localPosition = new Vector3(0,0,0);

            SortingGroup sortingGroup = body.AddComponent<SortingGroup>();
            sortingGroup.sortingOrder = 0;


            multiplicand = this.CreateMultiplicand(_multiplier, _multiplicand);
            multiplicand.transform.SetParent(m_Root.transform);
            multiplicand.transform.localScale = Vector3.one;
            // The belt root sits at the body's left edge (x -0.5), halfway up the body and
            // slightly in front at z -0.05.
            multiplicand.transform.localPosition = new Vector3(-0.5f, _multiplier*0.5f + 0.05f, -0.05f);
            sortingGroup = multiplicand.AddComponent<SortingGroup>();
            sortingGroup.sortingOrder = 1;

            // remain takes what NbrV leaves of the multiplier. A zero becomes 10, so the head
            // texture index remain - 1 is 9 rather than -1.
            float remain = _multiplier;
            AppUtils.NbrV(ref remain, 10);
            if (remain == 0) remain = 10;
            head = this.CreateBody_LL((int)remain, m_headTextures);
            head.transform.SetParent(m_Root.transform);
            // The head grows with the smaller side but never drops below 1: 4 × 6 gives 1.4 and 2
            // × 3 gives 1. Its y puts the top of the quad 0.025 × scale above the top of the body,
            // and its x centres it over the columns.
            float _baseScale = Mathf.Max(Mathf.Min(_multiplier, _multiplicand) * 0.35f, 1);
            head.transform.localScale = new Vector3(_baseScale, _baseScale, 1);
            head.transform.localPosition = new Vector3((_multiplicand*0.5f) - 0.5f, _multiplier -(_baseScale * 0.525f) , -0.025f);

            sortingGroup = head.AddComponent<SortingGroup>();
            sortingGroup.sortingOrder = 2;

            if (onViewRefreshed != null) onViewRefreshed(this, _multiplier, _multiplicand);
        }

        /// <summary>
        /// Each full ten becomes a belt 10 wide centred at i·10 + 5, and the remainder becomes one
        /// B wide centred after them, so the belt spans multiplicand units from the root. When the
        /// multiplier is 10 or more, full pieces use the black square texture with a white tint.
        /// The remainder is tinted by its length and uses the square texture only when it equals
        /// the multiplier.
        /// </summary>
        private GameObject CreateMultiplicand(int _multiplier, int _multiplicand)
        {
            GameObject rslt = new GameObject("Multiplicand_" + _multiplicand);
            float B = (float)_multiplicand;
            int b = AppUtils.NbrV(ref B, 10);
            Texture texture = m_beltTexture;
            Color32 beltColor;
            for (int i = 0; i < b; ++i)
            {
                if (_multiplier >= 10)
                {
                    texture = m_beltTextureSquareBlack;
                    beltColor = Color.white;
                }
                else beltColor = beltColors[0].HexaToColor32();
                var unit = CreateBelt(10, texture, beltColor); 
                unit.transform.SetParent(rslt.transform);
                unit.transform.localScale = new Vector3(10, 1, 1);
                unit.transform.localPosition = new Vector3(i * 10 + 5, 0, 0);
            }

            if (B > 0)
            {
                beltColor = beltColors[(int)B].HexaToColor32();
                if((int)B == _multiplier) texture = m_beltTextureSquare;
                else texture = m_beltTexture;
                var unit = CreateBelt((int)B, texture, beltColor); 
                unit.transform.SetParent(rslt.transform);
                unit.transform.localScale = new Vector3(B, 1, 1);
                unit.transform.localPosition = new Vector3((b * 10) + (B * 0.5f), 0, 0);
            }
            return rslt;
        }

        /// <summary>
        /// Stacks the body vertically: each full ten is a slice at y = i·10, and the remainder
        /// slice sits above them at b·10.
        /// </summary>
        protected GameObject    CreateSlicedBody(int _value, int _mult)
        {
            GameObject rslt = new GameObject("Body_" + _value);
            float baseNbr = (float)_value;
            int b = AppUtils.NbrV(ref baseNbr, 10);
            for (int i = 0; i < b; ++i)
            {
                var unit = this.CreateSlicedBody_LL(10, _mult);
                unit.transform.SetParent(rslt.transform);
                unit.transform.localScale = new Vector3(1, 1, 1);
                unit.transform.localPosition = new Vector3(0, i * 10, 0);
            }

            if (baseNbr > 0)
            {
                var unit = this.CreateSlicedBody_LL((int)baseNbr, _mult);
                unit.transform.SetParent(rslt.transform);
                unit.transform.localPosition = new Vector3(0, b * 10, 0);
                unit.transform.localScale = new Vector3(1, 1, 1);
            }
            return rslt;
        }

        /// <summary>
        /// A slice spans x -0.5 to _mult - 0.5 and y 0 to _value. It is made of a half-width left
        /// cap, _mult - 1 full middle strips and a half-width right cap. For _mult 3 these cover
        /// -0.5 to 0, 0 to 2, then 2 to 2.5; for _mult 1 the two caps meet at 0.
        /// </summary>
        protected GameObject CreateSlicedBody_LL(int _value, int _mult)
        {
            GameObject rslt = new GameObject("Body_" + _value);
            var left = CreateBody_LL(_value, m_slicedBodyTexturesG); 
            left.transform.SetParent(rslt.transform);
            left.transform.localScale = new Vector3(0.5f, _value, 1);
            left.transform.localPosition = new Vector3(-0.25f, _value * 0.5f, 0);

            for (int i = 0; i < _mult - 1; ++i) // -1 to clear the half-middle
            {
                var middle = CreateBody_LL(_value, m_slicedBodyTexturesM);
                middle.transform.SetParent(rslt.transform);
                middle.transform.localScale = new Vector3(1, _value, 1);
                middle.transform.localPosition = new Vector3(0.5f + i, _value * 0.5f, 0);
            }

            var right = CreateBody_LL(_value, m_slicedBodyTexturesD); 
            right.transform.SetParent(rslt.transform);
            right.transform.localScale = new Vector3(0.5f, _value, 1);
            right.transform.localPosition = new Vector3(0.25f + _mult - 1, _value * 0.5f, 0);

            return rslt;
        }

        /// <summary>
        /// Same ten-plus-remainder split as CreateSlicedBody, but built from single quads whose
        /// height equals the piece length, with the remainder centred at b·10 + baseNbr/2.
        /// </summary>
        protected GameObject CreateBody(int _value)
        {
            GameObject rslt = new GameObject("Body_" + _value);
            float baseNbr = (float)_value;
            int b = AppUtils.NbrV(ref baseNbr, 10);
            for (int i = 0; i < b; ++i)
            {
                var unit = this.CreateBody_LL(10, m_bodiesTextures);
                unit.transform.SetParent(rslt.transform);
                unit.transform.localScale = new Vector3(1, 10, 1);
                unit.transform.localPosition = new Vector3(0, i * 10 + 5, 0);
            }

            if (baseNbr > 0)
            {
                var unit = this.CreateBody_LL((int)baseNbr, m_bodiesTextures);
                unit.transform.SetParent(rslt.transform);
                unit.transform.localScale = new Vector3(1, baseNbr, 1);
                unit.transform.localPosition = new Vector3(0, b * 10 + baseNbr * 0.5f, 0);
            }
            return rslt;
        }

        protected GameObject CreateBody_LL(int _value, List<Texture2D> _textures)
        {
            var Rslt = GameObject.CreatePrimitive(PrimitiveType.Quad);
            Rslt.DestroyAll<Collider>();
            UpdateRenderer(Rslt, _value, _textures);
            return Rslt;
        }

        /// <summary>
        /// Each belt gets its own copy of m_BeltMat, tinted with the given colour, with a texture
        /// scale of (_value, 1) so the texture tiles once per unit of width.
        /// </summary>
        protected GameObject CreateBelt(int _value, Texture texture, Color32 color)
        {
            var Rslt = GameObject.CreatePrimitive(PrimitiveType.Quad);
            Rslt.DestroyAll<Collider>();
            var Renderer = Rslt.GetComponent<Renderer>();
            Renderer.material = GameObject.Instantiate(m_BeltMat);
            Renderer.material.color = color;
            Renderer.material.mainTextureScale = new Vector2(_value, 1);
            Renderer.material.mainTexture = texture;

            return Rslt;
        }


        /// <summary>
        /// _value must lie between 1 and the list count, or the list indexer throws.
        /// </summary>
        protected void UpdateRenderer(GameObject Rslt, int _value, List<Texture2D> _textures)
        {
            var Renderer = Rslt.GetComponent<Renderer>();
            Renderer.material = Object.Instantiate(m_NumMat);
            Renderer.material.mainTexture = _textures[_value-1];
        }

        public override void Clear()
        {
            m_Root.ClearAllChild();
            if (onViewCleared != null) onViewCleared(this);
        }
    }
}
