/*
 * Represents one tab: a touchable header whose front texture switches between an on and an off
 * image, a back renderer tinted with the tab colour, and a content root that is shown only while
 * the tab is on. It keeps a list of content GameObjects, seeded from the root's children on Awake,
 * which OngletMgr lays out in a grid. SetOn reports each change through both a plain delegate and
 * a serialized event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Window
{
    public class Onglet : MonoBehaviour
    {
        //--------------------------------------
        #region VAR + ACCESS

        [SerializeField]
        private Touchable m_Tch;

        [SerializeField]
        private Renderer m_RndBack;

        [SerializeField]
        private Renderer m_RndFront;

        [SerializeField]
        private Texture2D m_TexOn;

        [SerializeField]
        private Texture2D m_TexOff;


        [SerializeField]
        private GameObject m_RootContent;

        [SerializeField]
        private Color m_Color = Color.white;

        public Action<bool> m_OnToggle;
        public Eventbool m_EvtToggle;

        public string m_OngName = "";

        /// <summary>
        /// Content list; Awake clears it, so anything added before Awake is discarded.
        /// </summary>
        public List<GameObject> m_LGO = new List<GameObject>();

        public List<GameObject> Content
        {
            get { return m_LGO; }
        }

        public Transform RootContent
        {
            get
            {
                return m_RootContent.transform;
            }
        }

        void Awake()
        {
            m_LGO.Clear();
            // The list overload appends as-is; unlike the single-object overload, it neither skips
            // duplicates nor reparents.
            AddGo(m_RootContent.GetChilds());
        }

        public void AddGo(List<GameObject> _lgo)
        {
            m_LGO.AddRange(_lgo);
        }

        public void AddGo(GameObject _go)
        {
            // Duplicates are skipped, and a new object is moved under the content root so that
            // hiding the root also hides it.
            if (!m_LGO.Contains(_go))
            {
                m_LGO.Add(_go);
                _go.transform.SetParent(m_RootContent.transform);
            }
        }

        void Start()
        {
            // Applies the serialized colour to the back material once the tab starts.
            Setcolor(m_Color);
        }

        public Touchable Tch
        {
            get { return m_Tch; }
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
            m_RndBack.GetMat().color = _color;
        }

        public void SetOn(bool _value)
        {
            // Turning a tab off deactivates its content root, so only the selected tab's content
            // is visible.
            m_RndFront.GetMat().mainTexture = _value ? m_TexOn : m_TexOff;
            m_RootContent.SetActive(_value);
            if (m_OnToggle != null)
            {
                m_OnToggle(_value);
            }
            if (m_EvtToggle != null)
            {
                m_EvtToggle.Invoke(_value);
            }
        }

        #endregion VAR + ACCESS
        //--------------------------------------
    }
}
