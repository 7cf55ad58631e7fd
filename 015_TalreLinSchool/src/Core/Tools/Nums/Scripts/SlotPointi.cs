/*
 * Runs a quiz slot that shows its target value as a bar and accepts a dropped valuable as the
 * answer. SetValue drives Compute, which lays out the bottom, middle and top renderers along one
 * axis, re-anchors them, fits the box collider to the rendered bounds and rebuilds one content
 * icon per unit. When the spot reports a valuable, the dropped object is destroyed and a Nums copy
 * of its value is built. That copy is cloned as the displayed answer under the slot and compared
 * with the slot's value to fire the answer, right and wrong callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Model;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class SlotPointi : ValuableQuiz, IModelAnswerable, IModelContent
    {
		// _____________PUBLIC
		// Property
		// Accessor
		// _____________SERIALIZE
        [SerializeField] Renderer m_Up;
        [SerializeField] Renderer m_Mid;
        [SerializeField] Renderer m_Down;
        [SerializeField] RendererAnchor m_RA;
        [SerializeField] BoxCollider m_BxC;
        [SerializeField] ValuableSpot m_VlbSpot;
        [SerializeField] GameObject m_RootContent;
        [SerializeField] Renderer m_ContentPrefab;
        [SerializeField] TextMesh m_TextMLabel;
        // _____________FIELD
        // _____________PROTECTED
        // _____________PRIVATE
        private Texture2D m_CurrentContentTex;
        private GameObject visualObject;
        // _____________METHOD
        // _____________PUBLIC
        public bool m_IsVertical=true;
        public string m_NumsPrefab = "Nums";
        public Texture2D ContentTex { get => m_CurrentContentTex; }
        public String ContentSz { get => m_CurrentContentSz; }
        private Action<IModelAnswerable, int> onAnswer;
        /// <summary>
        /// Assigning to these properties adds a handler rather than replacing existing ones, so
        /// they cannot be cleared through the setter.
        /// </summary>
        public Action<IModelAnswerable, int> OnAnswer { get => onAnswer; set => onAnswer += value; }
        private Action<IModelAnswerable, int> onRightAnswer;
        public System.Action<IModelAnswerable, int> OnRightAnswer { get => onRightAnswer; set => onRightAnswer += value; }
        private Action<IModelAnswerable, int> onWrongAnswer;
        public Action<IModelAnswerable, int> OnWrongAnswer { get => onWrongAnswer; set => onWrongAnswer += value; }
        
		// _____________MONOBEHAVIOUR
        void Awake()
        {
            // The spot's enter, stay, exit and compute callbacks feed the handlers below; only
            // stay and compute do anything.
            m_VlbSpot.m_OnEnter += OnEnter;
            m_VlbSpot.m_OnStay += OnStay;
            m_VlbSpot.m_OnExit += OnExit;
            m_VlbSpot.m_OnCompute += OnCompute;
        }
        public override void SetValue(float _value,float _valueMax = -1)
        {
            base.SetValue(_value, _valueMax);

            this.Compute(m_Value);
        }
        
        private void Compute(float _value)
        {
            if (m_IsVertical)
            {
                // For value 4 the middle piece is scaled to length 4 around 1.5, the top cap sits
                // at 3 and the middle texture tiles 4 times, with the bottom cap at the origin.
                float _HeightMid = _value - 1;

                m_Down.transform.localPosition = Vector3.zero;

                m_Mid.transform.localPosition = new Vector3(0, _HeightMid * .5f, 0);
                m_Mid.transform.localScale = new Vector3(1, _value, 1);

                m_Up.transform.localPosition = new Vector3(0, _HeightMid, 0);

                m_Mid.GetMat().mainTextureScale = new Vector2(1, _value);

                // Vertical bars anchor at the bottom and are centered sideways; horizontal ones
                // anchor at the left and are centered vertically.
                m_RA.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
                m_RA.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
            }
            else
            {
                float _HeightMid = _value - 1;

                m_Down.transform.localPosition = Vector3.zero;

                m_Mid.transform.localPosition = new Vector3(_HeightMid * .5f, 0, 0);
                m_Mid.transform.localScale = new Vector3( _value,1, 1);

                m_Up.transform.localPosition = new Vector3(_HeightMid, 0, 0);

                m_Mid.GetMat().mainTextureScale = new Vector2(_value,1);

                m_RA.m_AnchorH = RendererAnchor.AnchorTypeH.MIDDLE;
                m_RA.m_AnchorW = RendererAnchor.AnchorTypeW.LEFT;
            }

            // Anchoring runs before the collider is fitted, because the collider is taken from the
            // rendered bounds after the move.
            m_RA.Compute();
            ComputeCollider();
            ComputeContent();
        }
        private void ComputeCollider()
        {
            Bounds _bds = m_RA.gameObject.BoundsRender();

            Vector3 _size = _bds.size;
            // Depth is fixed at 2 whatever the rendered depth is, and the world-space bounds
            // center is converted to the slot's local space.
            _size.z = 2;
            m_BxC.size = _size;
            m_BxC.center = transform.InverseTransformPoint(_bds.center);
        }

		// Just called when the Gameobject the script is attach matches the trigger
        void OnEnter(ValuableBase _Vlb)
        {
        }
		
		// Just called when the Gameobject the script is attach matches the trigger
        void OnExit(ValuableBase _Vlb)
        {
        }
		
		// Every frame if an Gameobject matching a valuable is present in the trigger it will trigger this event with the component attach to the Gameobject
        void OnStay(ValuableBase _Vlb)
        {
            Material _MReal = m_Mid.GetMat();
            Vector2 _ofsSpe = _MReal.mainTextureOffset;

            // While a valuable stays in the spot, the middle texture scrolls along the bar by half
            // a tile per second.
            if (m_IsVertical) _ofsSpe.y += Time.deltaTime * .5f;
            else _ofsSpe.x += Time.deltaTime * .5f;

            _MReal.mainTextureOffset = _ofsSpe;
        }

        void OnCompute(ValuableBase _Vlb)
        {
            if (_Vlb != null)
            {
                this.SetAnswer(_Vlb);
            }
        }
        public override void SetAnswer(ValuableBase _vlb)
        {
            // The dropped object is destroyed and only its integer value is kept; the displayed
            // answer is a freshly built Nums.
            Destroy(_vlb.gameObject);

            this.SetAnswer(_vlb.IntValue);
        }

        public override void SetAnswer(int _value)
        {
            Nums _NumsCpy = NumsFactory.CreateNums(this.instantiator, _value, m_NumsPrefab);
            // The copy loses its colliders and rigidbodies, so it is only shown and takes no part
            // in physics.
            _NumsCpy.gameObject.DestroyAll<BoxCollider>();
            _NumsCpy.gameObject.DestroyAll<Rigidbody>();

            this.SetAnswer_LL(_NumsCpy);
            base.SetAnswer(_value);
        }
        /// <summary>
        /// Builds the answer the same way as the int path, but adds the option of aligning the
        /// answer to the bar's far end.
        /// </summary>
        public void SetAnswer(ValuableBase _vlb, bool _AttachToUpOrRight)
        {
            Nums _NumsCpy = NumsFactory.CreateNums(this.instantiator, _vlb.IntValue, m_NumsPrefab);
            Destroy(_vlb.gameObject);

            _NumsCpy.gameObject.DestroyAll<BoxCollider>();
            _NumsCpy.gameObject.DestroyAll<Rigidbody>();

            this.SetAnswer_LL(_NumsCpy, _AttachToUpOrRight);
        }
        private void SetAnswer_LL(ValuableBase _vlb, bool _AttachToUpOrRight=false)
        {
            // This is the answer value minus the slot value. Slot 5 and answer 3 give -2, so
            // aligning to the far end sets the anchor offset to +2, the gap between the two
            // lengths.
            int _dltValue = Mathf.RoundToInt(_vlb.Value) - this.IntValue;
            // Only one answer is shown at a time; a previous one is destroyed before the new clone
            // is made.
            if (visualObject != null) Destroy(visualObject);
            visualObject = instantiator.InstantiatePrefab(_vlb.gameObject);

            // Removing Dragable keeps the shown answer from being dragged out of the slot.
            visualObject.DestroyAll<Dragable>();

            // m_VlbAnswer must be set before the events fire, because the Vlb new-answer event
            // passes it on.
            m_VlbAnswer = visualObject.GetComponent<ValuableBase>();
            this.TriggerAnswerEvents(m_VlbAnswer);

            visualObject.transform.parent = this.transform;

            visualObject.transform.localPosition = Vector3.zero;

            visualObject.transform.localPosition = new Vector3(0, 0, 0.1f); //Round error
            visualObject.transform.localScale = Vector3.one;

            RendererAnchor _RendererAnchor = instantiator.InstantiateComponent<RendererAnchor>(visualObject);
            if (m_IsVertical)
            {
                _RendererAnchor.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
                if (_AttachToUpOrRight)_RendererAnchor.m_Decal.y = -_dltValue;
            }
            else
            {
                _RendererAnchor.m_AnchorW = RendererAnchor.AnchorTypeW.LEFT;
                if (_AttachToUpOrRight) _RendererAnchor.m_Decal.x = -_dltValue;
            }
            _RendererAnchor.m_Decal.z = 0.1f;
            _RendererAnchor.Compute();

            // The passed valuable only serves as the source for the clone and is destroyed once
            // the clone is placed.
            Destroy(_vlb.gameObject);
        }

        private void TriggerAnswerEvents(ValuableBase valuable)
        {
            // An answer is right only when the integer values match exactly. After the three
            // new-answer notifications, the outcome fires its own three channels.
            var isRight = valuable.IntValue == this.IntValue;
            this.m_OnNewAnswer?.Invoke(valuable.IntValue);
            this.m_OnNewAnswerVlb?.Invoke(this.m_VlbAnswer);
            this.onAnswer?.Invoke(this, valuable.IntValue);
            if (isRight)
            {
                this.m_OnRightAnswer?.Invoke();
                this.m_OnRightAnswerVlb?.Invoke(this, valuable);
                this.onRightAnswer?.Invoke(this, valuable.IntValue);
            }
            if (!isRight)
            {
                this.m_OnWrongAnswer?.Invoke();
                this.m_OnWrongAnswerVlb?.Invoke(this, valuable);
                this.onWrongAnswer?.Invoke(this, valuable.IntValue);
            }
        }
		
		// _____________PROTECTED
        private string m_CurrentContentSz="";
        List<GameObject> m_LContent = new List<GameObject>();
        public void SetContent(Texture2D _spt, string _sz = "")
        {
            m_CurrentContentSz = _sz;
            m_CurrentContentTex = _spt;
            ComputeContent();
        }
        private void ComputeContent()
        {
            // Icons are rebuilt from scratch, one per unit of the slot's integer value, at offsets
            // 0.5, 1.5, 2.5 and so on along the bar; with no texture the slot stays empty.
            m_RootContent.ClearAllChild();
            m_LContent.Clear();
            if (m_CurrentContentTex != null)
            {
                for (int i = 0; i < IntValue; ++i)
                {
                    GameObject _NewItm = CreateContentItm(m_CurrentContentTex, m_CurrentContentSz);
                    m_LChild.Add(_NewItm);
                    _NewItm.transform.SetParent(m_RootContent.transform);
                    if (m_IsVertical)
                    {
                        _NewItm.transform.localPosition = new Vector3(0, i + 0.5f, 0);
                    }
                    else
                    {
                        _NewItm.transform.localPosition = new Vector3(i + 0.5f, 0, 0);
                    }
                }
            }
        }
        private GameObject CreateContentItm(Texture2D _spt,string _v="")
        {
            Renderer _ItmSpRndr = GameObject.Instantiate(m_ContentPrefab);
            GameObject _ItmSpRndrGo = _ItmSpRndr.gameObject;
            _ItmSpRndr.GetMat().mainTexture = _spt;

            if(!string.IsNullOrEmpty(_v))
            {
                // The optional label goes on the XRay layer with the DoNotBounds tag. It is offset
                // 0.15 sideways from the icon and -0.1 on z.
                TextMesh _TxtMesh = instantiator.InstantiatePrefabForComponent<TextMesh>(m_TextMLabel);
                _TxtMesh.gameObject.layer = LayerMask.NameToLayer("XRay");
                _TxtMesh.gameObject.tag = "DoNotBounds";
                _TxtMesh.transform.parent = _ItmSpRndrGo.transform;


                if (m_IsVertical)
                {
                    _TxtMesh.transform.localPosition = new Vector3(0.15f, 0,-0.1f);
                }
                else
                {
                    _TxtMesh.transform.localPosition = new Vector3(0,0.15f, -0.1f);
                }
                
                _TxtMesh.text = _v;
            }
            return _ItmSpRndrGo;
        }

        public override void Reset()
        {
            // The displayed answer clone is destroyed before the base state is reset.
            if (visualObject != null) GameObject.Destroy(visualObject);
            base.Reset();
        }
    }
}
