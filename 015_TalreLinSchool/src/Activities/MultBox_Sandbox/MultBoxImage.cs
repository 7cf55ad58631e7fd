/*
 * Draws the multiplier as a grid of coloured boxes on a mesh texture and places up to ten shadow
 * sprites over the boxes. Counts up to 3 are drawn as one column of boxes; larger counts use two
 * columns with (n + 1) / 2 rows, and an odd count leaves the last cell in background colour.
 * SetMultiplicator stores the count and then rebuilds both the texture and the shadows. The shadow
 * sprites are cloned lazily from a model sprite on the first shadow update.
 */
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultBoxImage : MonoBehaviour
    {
        /// <summary>
        /// Ten slots cap the number of shadows, so boxes past the tenth get none.
        /// </summary>
        GameObject[] m_AShadowEffect = new GameObject[10];
        int m_NbBoxToDraw = 5;

        Texture2D m_TextureImageToDraw;

        /// <summary>
        /// Neighbouring boxes alternate between the first two entries.
        /// </summary>
        Color[] m_AColor = new Color[]{
                new Color(0.75f, 1.0f, 1.0f),
                new Color(0.75f, 0.75f, 1.0f),
                new Color(1.0f, 0.75f, 1.0f),
                new Color(1.0f, 0.75f, 0.75f),
                new Color(1.0f, 1.0f, 0.75f),
                new Color(0.75f, 1.0f, 0.75f),
                new Color(0.85f, 0.75f, 0.5f),
                new Color(0.75f, 0.75f, 1.0f),
                new Color(1.0f, 0.75f, 1.0f)
            };
        [SerializeField]
        Color m_ColorBackGround = new Color(0.4f, 0.4f, 0.4f);

        SgSignal<Color> m_SignalColor = new SgSignal<Color>(60, 60);
        [SerializeField]
        MeshRenderer m_MeshRenderer;
        [SerializeField]
        GameObject m_ShadowEffectModel;
        [SerializeField]
        GameObject m_ShadowDir;

        // Start is called before the first frame update
        void Start()
        {
            m_SignalColor.SetAll(Color.white);
        }
        
        void CreateAShadowEffect()
        {
            // If no model is assigned, the first SpriteRenderer among the children is used.
            if (m_ShadowEffectModel == null)
            {
                SpriteRenderer _Sprite = transform.GetComponentInChildren<SpriteRenderer>();

                if (_Sprite != null)
                {
                    m_ShadowEffectModel = _Sprite.gameObject;
                }
            }

            if (m_ShadowEffectModel != null)
            {
                for (int i = 0; i < m_AShadowEffect.Length; i++)
                {
                    m_AShadowEffect[i] =
                        GameObject.Instantiate(m_ShadowEffectModel);
                    // The copies share the model's parent, so their local positions below use the
                    // same frame.
                    m_AShadowEffect[i].transform.parent = m_ShadowEffectModel.transform.parent;
                }
            }
        }

        public void SetMultiplicator(int _Nb)
        {
            m_NbBoxToDraw = _Nb;
            UpdateTexture();
            UpdateShadowEffect();
        }

        public int GetMultiplicator()
        {
            return m_NbBoxToDraw;
        }

        public void Clear()
        {
            m_SignalColor.SetAll(Color.white);
        }

        public void UpdateTexture()
        {
            // Three or fewer boxes use one column; four or more switch to two.
            if (m_NbBoxToDraw <= 3)
            {
                UpdateTextureSingleBox(m_NbBoxToDraw);
            }
            else
            {
                UpdateTextureDoubleBox(m_NbBoxToDraw);
            }
        }

        public void UpdateTextureSingleBox(int NbBox)
        {
            for (int i = 0; i < m_SignalColor.GetWidth(); i++)
            {
                for (int j = 0; j < m_SignalColor.GetHeight(); j++)
                {
                    // Integer division maps rows onto boxes: with 60 rows and 3 boxes, rows 0–19
                    // give 0, 20–39 give 1 and 40–59 give 2.
                    int _ID = Mathf.FloorToInt(j * NbBox / m_SignalColor.GetHeight());
                    _ID = _ID < 0 ? 0 : _ID >= NbBox ? NbBox : _ID;

                    Color _C = m_AColor[_ID % 2];

                    m_SignalColor.Set(i, j, _C);
                }
            }
            SgColor.TextureFromColor(ref m_TextureImageToDraw, m_SignalColor);

            m_MeshRenderer.material.mainTexture = m_TextureImageToDraw;
        }

        public void UpdateTextureDoubleBox(int NbBox)
        {
            // For 5 boxes this gives 3 rows and 2 columns, six cells in all.
            int _NbRow = (NbBox + 1) / 2;
            int _NbColumn = 2;
            // One column for 0 or 1 box, when the method is called directly.
            if (NbBox < 2) { _NbColumn = 1; }

            for (int i = 0; i < m_SignalColor.GetWidth(); i++)
            {
                int _X = Mathf.FloorToInt(i * _NbColumn / m_SignalColor.GetWidth());
                _X = _X < 0 ? 0 : _X >= _NbColumn ? _NbColumn - 1 : _X;

                for (int j = 0; j < m_SignalColor.GetHeight(); j++)
                {
                    int _Y = Mathf.FloorToInt(j * _NbRow / m_SignalColor.GetHeight());
                    _Y = _Y < 0 ? 0 : _Y >= _NbRow ? _NbRow - 1 : _Y;

                    // Adding column and row gives a checkerboard, so boxes that touch differ in
                    // colour.
                    Color _C = m_AColor[(_Y + _X) % 2];

                    // Cells are numbered x + 2y; with 5 boxes, cell x = 1, y = 2 is number 5 and
                    // gets background colour.
                    if (_X + 2 * _Y >= NbBox)
                    {
                        _C = m_ColorBackGround;
                    }


                    m_SignalColor.Set(i, j, _C);
                }
            }

            SgColor.TextureFromColor(ref m_TextureImageToDraw, m_SignalColor);
            // Clamp and point filtering keep the cell edges sharp instead of blending neighbouring
            // colours.
            m_TextureImageToDraw.wrapMode = TextureWrapMode.Clamp;
            m_TextureImageToDraw.filterMode = FilterMode.Point;
            m_MeshRenderer.material.mainTexture = m_TextureImageToDraw;
        }

        public void UpdateShadowEffect()
        {
            // The shadows are created on first use; if no model sprite is found the slots stay
            // null, creation is tried again on the next call, and null slots are skipped below.
            if (m_AShadowEffect[0] == null)
            {
                CreateAShadowEffect();
            }

            if (m_NbBoxToDraw <= 3)
            {
                UpdateShadowEffectSingleBox(m_NbBoxToDraw);
            }
            else
            {
                UpdateShadowEffectDoubleBox(m_NbBoxToDraw);
            }
        }

        void UpdateShadowEffectSingleBox(int N)
        {
            // _H is half a box height on a mesh 1 unit tall and centred on 0: for N = 2, _H =
            // 0.25, shadows sit at y = −0.25 and 0.25 with a y scale of 0.5.
            float _H = 1.0f / (N * 2);

            for (int i = 0; i < m_AShadowEffect.Length; i++)
            {
                if (m_AShadowEffect[i] != null)
                {
                    // Shadows past the box count are hidden but still repositioned.
                    m_AShadowEffect[i].SetActive(i < N);

                    m_AShadowEffect[i].transform.localPosition =
                        new Vector3(0, _H + (_H + _H) * i - 0.5f, -0.1f);

                    m_AShadowEffect[i].transform.localScale = new Vector3(1, 2 * _H, 1);
                }
            }
        }

        void UpdateShadowEffectDoubleBox(int N)
        {
            // Integer rows first: N = 5 gives 3 rows, so _H = 1/6 and each shadow is 1/3 tall.
            float _H = 1.0f / (((N + 1) / 2) * 2);

            for (int i = 0; i < m_AShadowEffect.Length; i++)
            {
                if (m_AShadowEffect[i] != null)
                {
                    m_AShadowEffect[i].SetActive(i < N);

                    // Shadow i sits in column i % 2 at x = −0.25 or 0.25; for N = 5, shadow 4 is
                    // at x = −0.25, y = 1/3.
                    int _X = i % 2;
                    int _Y = i / 2;


                    m_AShadowEffect[i].transform.localPosition = new Vector3(
                        -0.25f + 0.5f * _X,
                        _H + (_H + _H) * _Y - 0.5f,
                        -0.1f);

                    m_AShadowEffect[i].transform.localScale = new Vector3(0.5f, 2 * _H, 1);
                }
            }
        }
    }
}
