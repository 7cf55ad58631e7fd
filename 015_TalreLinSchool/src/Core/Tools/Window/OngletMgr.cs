/*
 * Collects Onglet tabs found under a root and lines up their headers as a row. Touching a header
 * selects that tab: the previous tab is turned off, the new one on, its content is laid out in a
 * grid and the attached Window is resized to fit both the header row and the content. SetWindow
 * reparents the manager onto a window and moves every content root to the window's origin. Init
 * builds the tab list and must run before selection works; it runs on Awake unless m_InitOnAwake
 * is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Window
{
    public class OngletMgr : MonoBehaviour
    {
        //--------------------------------------
        #region VAR + ACCESS

        [SerializeField]
        private Window m_Win;

        [SerializeField]
        private GameObject m_RootOnglet;

        /// <summary>
        /// Currently selected tab; it is null until the first selection.
        /// </summary>
        private Onglet m_CurrentOnglet;

        /// <summary>
        /// Registered tabs in hierarchy order; this is the index used by SelectOnglet(int),
        /// GetRootOnglet and GetOnglet.
        /// </summary>
        private List<Onglet> m_LOnglet = new List<Onglet>();

        [SerializeField]
        private float m_Size = 1;

        [SerializeField]
        private Vector2 m_Decal = Vector2.zero;

        [SerializeField]
        private Vector2 m_WinSizeInit = Vector2.one;

        [SerializeField]
        private bool m_InitWinSize = true;

        [SerializeField]
        private float m_Step;

        /// <summary>
        /// Minimum column count for the content grid; the count actually used is the larger of this
        /// and the number of tabs.
        /// </summary>
        [SerializeField]
        int m_NbrCol = 4;

        [SerializeField]
        private bool m_InitOnAwake = true;

        public Window Win
        {
            get { return m_Win; }
        }

        #endregion VAR + ACCESS
        //--------------------------------------

        //--------------------------------------
        #region NET

        void Awake()
        {
            if (m_InitOnAwake)
            {
                Init();
            }
        }

        public void Init()
        {
            m_LOnglet.Clear();
            // Passing true includes inactive tabs, so tabs hidden at startup are registered too.
            m_RootOnglet.GetComponentsInChildren<Onglet>(true).ToList().ForEach((Onglet Ong) =>
            {
                RegisterOnglet(Ong);
            });
            // Selects the first tab; this does nothing when no tab was found.
            SelectOnglet(0);
            if (m_Win != null)
            {
                SetWindow(m_Win);
            }
        }

        private void RegisterOnglet(Onglet _ong)
        {
            if (!m_LOnglet.Contains(_ong))
            {
                m_LOnglet.Add(_ong);
                // A touch-down on the tab's touchable routes to SelectOnglet_LL with that tab.
                _ong.Tch.AddTouchDown<Onglet>(SelectOnglet_LL);
            }
        }

        private void SelectOnglet(int _idx)
        {
            if (_idx >= 0 && _idx < m_LOnglet.Count)
            {
                SelectOnglet_LL(m_LOnglet[_idx]);
            }
        }

        private void SelectOnglet(string _ong)
        {
            for (int i = 0; i < m_LOnglet.Count; i++)
            {
                // Every tab with a matching name is selected in turn, so the last match ends up
                // current.
                if (m_LOnglet[i].m_OngName == _ong)
                {
                    SelectOnglet_LL(m_LOnglet[i]);
                }
            }
        }

        /// <summary>
        /// The previous tab is turned off before the new one is turned on, so listeners see the off
        /// before the on; re-selecting the current tab, as Refresh does, fires both.
        /// </summary>
        private void SelectOnglet_LL(Onglet _ong)
        {
            if (m_CurrentOnglet != null)
            {
                m_CurrentOnglet.SetOn(false);
            }
            m_CurrentOnglet = _ong;
            m_CurrentOnglet.SetOn(true);
            ComputeOngletContent(m_CurrentOnglet);
            if (m_Win != null)
            {
                m_Win.Setcolor(m_CurrentOnglet.Color);
            }
        }

        public void SetWindow(Window _win)
        {
            if (_win != null)
            {
                //Window
                m_Win = _win;
                // The initial size is applied first; afterwards the width is only ever widened to
                // fit the header row.
                if (m_InitWinSize)
                {
                    m_Win.SetSize(m_WinSizeInit);
                }
                //Onglet
                ComputeOngletPos();
                transform.SetParent(m_Win.transform);
                // The manager sits at the window's origin, one unit in front of it.
                transform.localPosition = new Vector3(0, 0, -1);
                ComputeOngletPos();
                //Win
                float leng = Lenght();
                // Example: 3 tabs with size 1, step 0.2 and decal.x 0 need 3 + 0.2 + 0 + 0.5 =
                // 3.7, so a window 3 wide grows to 3.7.
                if (m_Win.Size.x < leng)
                {
                    m_Win.SetSize(new Vector2(leng, m_Win.Size.y));
                }
                //Content
                for (int i = 0; i < m_LOnglet.Count; i++)
                {
                    // The window origin is its upper-left corner, so every content grid starts
                    // there.
                    m_LOnglet[i].RootContent.position = m_Win.transform.position;
                }
                // Re-selecting the first tab lays out its content again and resizes the window
                // once more.
                SelectOnglet(0);
            }
        }

        private void ComputeOngletPos()
        {
            for (int i = 0; i < m_LOnglet.Count; i++)
            {
                m_LOnglet[i].transform.localScale = Vector3.one * m_Size;
                // Example: size 1, step 0.2 and decal (0.1, 0) place tabs 0, 1 and 2 at x 0.1, 1.3
                // and 2.5.
                m_LOnglet[i].transform.localPosition = new Vector3(i * m_Size + (i * m_Step) + m_Decal.x, m_Decal.y, 0);
            }
        }

        private void ComputeOngletContent(Onglet _ong)
        {
            List<GameObject> lgo = _ong.Content;

            // Example: 6 tabs with m_NbrCol 4 give 6 columns.
            int nbrCol = Mathf.RoundToInt(Mathf.Max(m_LOnglet.Count, m_NbrCol));
            for (int i = 0; i < lgo.Count; i++)
            {
                int line = Mathf.FloorToInt(((float)i) / nbrCol);
                int col = i - (line * nbrCol);
                lgo[i].transform.localPosition = new Vector3(col + col * 0.5f, -line - line * .5f, -0.25f);
                lgo[i].transform.localPosition += new Vector3(0.75f, -.75f, 0f);
            }

            float leng = Lenght();
            Bounds b = _ong.RootContent.gameObject.BoundsRender(true);
            if (m_Win != null)
            {
                // The width is the larger of the header row and the content width, converted to
                // local units through lossyScale, plus a 0.75 margin; the height is the content
                // height plus 0.75, scaled the same way.
                m_Win.SetSize(new Vector2(Mathf.Max(leng, b.size.x / transform.lossyScale.x + .75f), (b.size.y + .75f) / transform.lossyScale.y));
            }
        }

        private float Lenght()
        {
            // Header row width: tab count times size, plus one step, decal.x and half a tab.
            return m_LOnglet.Count * m_Size + m_Step + m_Decal.x + .5f * m_Size;
        }

        public void Refresh()
        {
            if (m_CurrentOnglet != null)
            {
                SelectOnglet_LL(m_CurrentOnglet);
            }
        }

        /// <summary>
        /// Return RootOnglet of the specifyed idx if exist else return null
        /// </summary>
        public Transform GetRootOnglet(int _idx)
        {
            // Stays null when the index is out of range.
            Transform tr = null;
            if (_idx >= 0 && m_LOnglet.Count > _idx)
            {
                tr = m_LOnglet[_idx].RootContent;
            }
            return tr;
        }

        public void RefreshCurrentOnglet()
        {
            // Re-lays out the content without toggling any tab; a tab must already be selected.
            ComputeOngletContent(m_CurrentOnglet);
        }

        public Onglet GetOnglet(int _idx)
        {
            // No range check is made; an out-of-range index throws from the list.
            return m_LOnglet[_idx];
        }
        
        #endregion NET
        //--------------------------------------
    }
}
