/*
 * Builds a resizable framed panel. The screen renderer is scaled to Size with its upper-left
 * corner at the window origin, then four corner objects and four border renderers are placed
 * around it, and the screen anchor and each BoxFit are recomputed. SetSize, Refresh and
 * Increase_LL all go through SetSize_LL, so every resize redoes the whole layout. Color tints only
 * the screen's material.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.OldScanner;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Window
{
    public class Window : MonoBehaviour
    {
        //--------------------------------------
        #region VAR + ACCESS

        [SerializeField]
        private Vector2 m_Size = Vector2.one;

        /// <summary>
        /// Not serialized; it stays white until Setcolor is called.
        /// </summary>
        private Color m_Color = Color.white;

        [SerializeField]
        private Renderer m_Screen;

        [SerializeField]
        RendererAnchor m_AnchorScreen;

        [SerializeField]
        private GameObject m_CornerUL;

        [SerializeField]
        private GameObject m_CornerUR;

        [SerializeField]
        private GameObject m_CornerDR;

        [SerializeField]
        private GameObject m_CornerDL;

        [SerializeField]
        private Renderer m_BorderL;

        [SerializeField]
        private Renderer m_BorderR;

        [SerializeField]
        private Renderer m_BorderU;
        [SerializeField]
        private Renderer m_BorderD;

        /// <summary>
        /// Each entry is recomputed, in list order, after every resize.
        /// </summary>
        [SerializeField]
        private List<BoxFit> m_LBxFit;

        /// <summary>
        /// Size hors muraille
        /// </summary>
        public Vector2 Size
        {
            get { return m_Size; }
        }

        public Color Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                Setcolor(value);
            }
        }

        public void Setcolor(Color _color)
        {
            m_Color = _color;
            m_Screen.GetMat().color = _color;
        }

        #endregion VAR + ACCESS
        //--------------------------------------

        //--------------------------------------
        #region NET

        public void SetSize(Vector2 _size)
        {
            SetSize_LL(_size);
        }

        void SetSize_LL(Vector3 _size)
        {
            m_Size = _size;
            //1.  
            m_Screen.transform.localScale = _size;
            //3.
            m_AnchorScreen.Compute();
            //2.
            m_CornerUL.transform.localPosition = new Vector3(0, 0, -1);
            // x grows to the right and y grows downward as negative values, so the window extends
            // right and down from its origin; corners sit at z -1 and borders at -0.5, in front of
            // the screen. Example: size (4, 3) puts DR at (4, -3, -1).
            m_CornerDR.transform.localPosition = new Vector3(m_Screen.transform.localScale.x, -m_Screen.transform.localScale.y, -1);
            m_CornerUR.transform.localPosition = new Vector3(m_Screen.transform.localScale.x, 0, -1);
            m_CornerDL.transform.localPosition = new Vector3(0, -m_Screen.transform.localScale.y, -1);
            m_BorderL.transform.localPosition = new Vector3(0, -m_Screen.transform.localScale.y * 0.5f, -0.5f);
            // The side borders are centred vertically and are 0.5 shorter than the height, while
            // the top and bottom borders span the full width; for size (4, 3) the left border is
            // centred at (0, -1.5) and scaled 2.5 tall.
            m_BorderL.transform.localScale = new Vector3(1, m_Screen.transform.localScale.y - 0.5f, 1);
            m_BorderR.transform.localPosition = new Vector3(m_Screen.transform.localScale.x, -m_Screen.transform.localScale.y * 0.5f, -0.5f);
            m_BorderR.transform.localScale = new Vector3(1, m_Screen.transform.localScale.y - 0.5f, 1); ;
            m_BorderU.transform.localPosition = new Vector3(m_Screen.transform.localScale.x * 0.5f, 0, -0.5f);
            m_BorderU.transform.localScale = new Vector3(m_Screen.transform.localScale.x, 1, 1);
            m_BorderD.transform.localPosition = new Vector3(m_Screen.transform.localScale.x * 0.5f, -m_Screen.transform.localScale.y, -0.5f);
            m_BorderD.transform.localScale = new Vector3(m_Screen.transform.localScale.x, 1, 1);
            for (int i = 0; i < m_LBxFit.Count; i++)
            {
                m_LBxFit[i].Compute();
            }
        }

        /// <summary>
        /// Grows the window by the given amount on each side. It moves the world position up by _up
        /// and left by _left so the upper-left origin follows, then adds both pairs to the size.
        /// Example: size (4, 3) with Increase_LL(1, 0, 0, 2) raises y by 1 and gives size (6, 4);
        /// negative values shrink the window.
        /// </summary>
        public void Increase_LL(float _up, float _left, float _down, float _right)
        {
            Vector2 size = m_Size;
            Vector3 pos = transform.position;
            pos.y += _up;
            pos.x += -_left;
            size.x += _left + _right;
            size.y += _up + _down;
            transform.position = pos;
            SetSize_LL(size);
        }

        public void Refresh()
        {
            // Reapplies the stored size to redo the layout of the frame, the anchor and every
            // BoxFit.
            SetSize(m_Size);
        }

        #endregion NET
        //--------------------------------------
    }
}
