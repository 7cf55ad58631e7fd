/*
 * Draws a number as a bar of unit cells along one axis, and lets it hold a dropped number as its
 * answer. Setting a value runs one chain: the caps and middle renderers are stretched or hidden,
 * the renderer anchor is recomputed, the box colliders are resized and the per-unit content
 * sprites are rebuilt. A dropped Nums is rebuilt through the factory, copied, stripped of dragging
 * and parented at the bar's origin. The bar's own colliders ignore one another, and IgnorCollider
 * excludes further colliders.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class ModelPointi : ValuableQuiz, IModelBlock, IModelContent
    {
        [SerializeField] private SnapOrientation snapOrientation = SnapOrientation.MIDDLE;
        /// <summary>
        /// Chooses the axis the bar grows along: true means local Y and false means local X. Every
        /// layout and collider step branches on it.
        /// </summary>
        [SerializeField] protected bool m_IsVertical = true;
        public SnapOrientation SnapOrientation { get { return snapOrientation; } }

        [SerializeField] private Renderer m_Up, m_Mid, m_XRay, m_Down;
        [SerializeField] private RendererAnchor m_RA;

        public BoxCollider m_BxC,m_BxC2,m_BxC3;

        public bool IsVertical { get { return m_IsVertical; } }

        private string m_CurrentContentSz = "";

        public Texture2D ContentTex { get { return m_CurrentContentTex; } }
        private Texture2D m_CurrentContentTex;
        public string ContentSz { get { return m_CurrentContentSz; } }

        [SerializeField] private GameObject m_RootContent;
        [SerializeField] private float m_TextLabelOffset = .15f;
        [SerializeField] private Renderer m_ContentPrefab;
        [SerializeField] private TextMesh m_TextMLabel;
        private List<GameObject> m_LContent = new List<GameObject>();

        /// <summary>
        /// The block value comes from IntValue, not from the float m_Value.
        /// </summary>
        int IModelBlock.ModelValue { get { return IntValue; } }

        public bool IsX { get { return isX; } }

        [SerializeField] protected bool isX = false;
        
        void Awake()
        {
            // Lays out the bar for the serialized starting value, then pairs up the bar's own
            // colliders so that they don't collide with each other.
            Compute(m_Value);
            IgnorCollider(m_BxC);
            IgnorCollider(m_BxC2);
            IgnorCollider(m_BxC3);
        }

        /// <summary>
        /// Calls Physics.IgnoreCollision between the given collider and each non-null bar collider.
        /// A null argument does nothing.
        /// </summary>
        public void IgnorCollider(BoxCollider _col)
        {
            if (m_BxC != null && _col != null)
                Physics.IgnoreCollision(m_BxC, _col);

            if (m_BxC2 != null && _col != null)
                Physics.IgnoreCollision(m_BxC2, _col);

            if (m_BxC3 != null && _col != null)
                Physics.IgnoreCollision(m_BxC3, _col);

        }

        /// <summary>
        /// The relayout runs after the base call and reads m_Value, not _value.
        /// </summary>
        public override void SetValue(float _value, float _valueMax = -1f)
        {
            base.SetValue(_value, _valueMax);
            Compute(m_Value);
        }
        
        /// <summary>
        /// Puts the bottom cap at the origin, stretches the middle over the whole length and puts
        /// the top cap at value minus one. For a vertical value of 4, _decale is 3: the middle sits
        /// at y 1.5 with scale 4, the top sits at y 3, and the middle texture tiles 4 times, one
        /// cell per unit. A value of zero or less hides the top, the middle and the x-ray parts but
        /// keeps the bottom cap. The anchor, colliders and content are still rebuilt in that case.
        /// </summary>
        private void Compute(float _value)
        {
            if (_value > 0)
            {
                m_Up.enabled = true;
                m_Mid.enabled = true;
                if (m_XRay != null)
                    m_XRay.enabled = true;
                if (m_IsVertical)
                {
                    var _decale = _value - 1;

                    m_Down.transform.localPosition = Vector3.zero;
                    m_Mid.transform.localPosition = new Vector3(0, _decale * 0.5f, 0);
                    m_Mid.transform.localScale = new Vector3(1, _value, 1);
                    m_Up.transform.localPosition = new Vector3(0, _decale, 0);

                    m_Mid.GetMat().mainTextureScale = new Vector2(1, _value);
                    if (m_XRay != null)
                    {
                        m_XRay.transform.localPosition = new Vector3(0, _decale * 0.5f, 1);
                        m_XRay.transform.localScale = new Vector3(1, _value, 1);
                        m_XRay.GetMat().mainTextureScale = new Vector2(1, _value);
                    }

                    // Vertical bars anchor at middle height and to the left, while horizontal bars
                    // anchor to the bottom and at middle width.
                    m_RA.m_AnchorH = RendererAnchor.AnchorTypeH.MIDDLE;
                    m_RA.m_AnchorW = RendererAnchor.AnchorTypeW.LEFT;
                }
                else
                {
                    var _decale = _value - 1;

                    m_Down.transform.localPosition = Vector3.zero;
                    m_Mid.transform.localPosition = new Vector3(_decale * 0.5f, 0, 0);
                    m_Mid.transform.localScale = new Vector3(_value, 1, 1);
                    m_Up.transform.localPosition = new Vector3(_decale, 0, 0);

                    m_Mid.GetMat().mainTextureScale = new Vector2(_value, 1);
                    if (m_XRay != null)
                    {
                        m_XRay.transform.localPosition = new Vector3(_decale * 0.5f, 0, 1);
                        m_XRay.transform.localScale = new Vector3(_value, 1, 1);
                        m_XRay.GetMat().mainTextureScale = new Vector2(_value, 1);
                    }

                    m_RA.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
                    m_RA.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
                }
            }
            else
            {
                m_Up.enabled = false;
                m_Mid.enabled = false;
                if (m_XRay != null)
                    m_XRay.enabled = false;
            }

            m_RA.Compute();
            ComputeCollider();
            ComputeContent();
        }

        /// <summary>
        /// The outer collider covers the bar plus half a unit at each end. A vertical value of 4
        /// gives size (2, 5, 1) centered at y 2, so it spans -0.5 to 4.5, and it is pushed 0.5
        /// along z.
        /// </summary>
        void ComputeCollider()
        {
            Vector3 _c = Vector3.zero;

            if (m_IsVertical)
            {
                _c = new Vector3(1, m_Value, 1);
            }
            else {
                _c = new Vector3(m_Value, 1, 1);
            }

            _c += new Vector3(1, 1, 0);

            if (m_BxC != null)
            {
                m_BxC.size = _c;
                if (m_IsVertical)
                {
                    m_BxC.center = new Vector3(0, _c.y * .5f - .5f, .5f);
                }
                else
                {
                    m_BxC.center = new Vector3(_c.x * .5f - .5f, 0, .5f);
                }
            }

            // The two inner colliders are identical and sit inside the cells. A value of 4 gives
            // (0.9, 3.9, 1) centered at 2, so they span 0.05 to 3.95.
            if (m_BxC2 != null)
            {
                if (m_IsVertical)
                {
                    _c = new Vector3(.9f, m_Value-.1f, 1);
                }
                else
                {
                    _c = new Vector3(m_Value-.1f, .9f,  1);
                }

                m_BxC2.size = _c;
                if (m_IsVertical)
                {
                    m_BxC2.center = new Vector3(0, m_Value* .5f, 0);
                }
                else
                {
                    m_BxC2.center = new Vector3( m_Value* .5f, 0, 0);
                }
            }

            if (m_BxC3 != null)
            {
                if (m_IsVertical)
                {
                    _c = new Vector3(.9f, m_Value - .1f, 1);
                }
                else
                {
                    _c = new Vector3(m_Value - .1f, .9f, 1);
                }

                m_BxC3.size = _c;
                if (m_IsVertical)
                {
                    m_BxC3.center = new Vector3(0, m_Value * .5f, 0);
                }
                else
                {
                    m_BxC3.center = new Vector3(m_Value * .5f, 0, 0);
                }
            }
            
        }

        /// <summary>
        /// Adds half the frame time to the vertical texture offset of the middle and x-ray
        /// materials. Called every frame, this scrolls them at half a unit per second.
        /// </summary>
        private void OnStay(Nums _Vlb)
        {
            var _m = m_Mid.GetMat();
            var _x = m_XRay.GetMat();

            var _oM = _m.mainTextureOffset;
            var _oX = _m.mainTextureOffset;

            _oM.y += Time.deltaTime* .5f;
            _oX.y += Time.deltaTime* .5f;

            _m.mainTextureOffset = _oM;
            _x.mainTextureOffset = _oX;

        }
        
        private void OnCompute(Nums _Vlb)
        {
            if(_Vlb != null)
                SetAnswer(_Vlb);
        }

        /// <summary>
        /// Builds a fresh Nums from the dropped value's integer, destroys the dropped object and
        /// passes the fresh one on, so the stored answer is never the dropped instance.
        /// </summary>
        public override void SetAnswer(ValuableBase _vlb)
        {
            Nums _numsCpy = NumsFactory.CreateNums(instantiator, _vlb.IntValue, "Nums");
            Destroy(_vlb.gameObject);
            SetAnswer_LL(_numsCpy);
        }

        /// <summary>
        /// Stores a copy rather than the given object. The copy loses its Dragable so it stays put,
        /// is registered through the base SetAnswer, is placed at the bar's origin and gets a
        /// middle-anchored RendererAnchor. The intermediate object is then destroyed.
        /// </summary>
        private void SetAnswer_LL(ValuableBase _vlb)
        {
            GameObject _createdObject = instantiator.InstantiatePrefab(_vlb.gameObject);
            ValuableBase _createdVlb = _createdObject.GetComponent<ValuableBase>();
            if(_createdObject.IsTypeOf<Dragable>())
                Destroy(_createdObject.GetComponent<Dragable>());
            base.SetAnswer(_createdVlb);
            _createdVlb.transform.parent = transform;
            _createdVlb.transform.localPosition = Vector3.zero;

            var _rA = instantiator.InstantiateComponent<RendererAnchor>(_createdVlb.gameObject);
            _rA.m_AnchorH = RendererAnchor.AnchorTypeH.MIDDLE;
            _rA.Compute();

            Destroy(_vlb.gameObject);
        }

        /// <summary>
        /// Compute also calls ComputeContent, so content set here follows later value changes.
        /// </summary>
        public void SetContent(Texture2D _spt, string _sz = "")
        {
            m_CurrentContentSz = _sz;
            m_CurrentContentTex = _spt;
            ComputeContent();
        }
        /// <summary>
        /// Clears the content root. Only when a texture is set, it creates one item per integer
        /// unit, centered in its cell: a value of 3 puts items at 0.5, 1.5 and 2.5 along the bar's
        /// axis.
        /// </summary>
        private void ComputeContent()
        {
            m_RootContent.ClearAllChild();
            m_LContent.Clear();

            if (m_CurrentContentTex != null)
            {
                for (int i = 0; i < IntValue; ++i)
                {
                    var _go = CreateContentItm(m_CurrentContentTex, m_CurrentContentSz);


                    m_LChild.Add(_go);
                    _go.transform.SetParent(m_RootContent.transform);
                    if (m_IsVertical)
                    {
                        _go.transform.localPosition = new Vector3(0, i+.5f, 0);
                    }
                    else
                    {
                        _go.transform.localPosition = new Vector3(i+.5f, 0);
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty label adds a TextMesh child on the XRay layer, tagged DoNotBounds and offset
        /// by m_TextLabelOffset on x and by -0.1 on z.
        /// </summary>
        private GameObject CreateContentItm(Texture2D _spt, string _v = "")
        {
            var spt = Instantiate(m_ContentPrefab);
            var _go = spt.gameObject;
            spt.GetMat().mainTexture = _spt;

            if (!string.IsNullOrEmpty(_v))
            {
                var _ttMsh = instantiator.InstantiatePrefabForComponent<TextMesh>(m_TextMLabel);

                _ttMsh.gameObject.layer = LayerMask.NameToLayer("XRay");
                _ttMsh.gameObject.tag = "DoNotBounds";
                _ttMsh.transform.parent = _go.transform;
                _ttMsh.transform.localPosition = new Vector3(m_TextLabelOffset, 0, -.1f);
                _ttMsh.text = _v;
            }

            return _go;
        }
    }
}
