/*
 * A collectible piece holding one Valuable instance under m_Root, plus a halo. Compute
 * instantiates the prefab given to SetValuable, assigns its value and sizes the halo to fit.
 * ShowHallo toggles the halo and, when showing it, starts a looping pulse on the piece's own
 * ActionMgr, which Update advances. Compare matches two pieces by their Valuable's Value.
 */
using UnityEngine;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.Pattern.Scripts
{
    public class Ecaille : MonoBehaviour
    {
        Texture2D m_Tx;

        public Renderer m_Rnd;
        ActionMgr m_ActMgr = new ActionMgr();
        public ScaleTexture m_SclT;
        public GameObject m_Hallo;
        public GameObject m_ObjToCreate;
        public Valuable m_Vlb;
        public GameObject m_Root;
        public BoxCollider m_BxC;
        Vector3 m_HalloBaseScl;

        [Inject] private IInstantiator instantiator;

        void Awake()
        {
            m_ActMgr.Start();
            // Initial base scale of the halo; ComputeHallo replaces it once the content is known.
            m_HalloBaseScl = m_Hallo.transform.localScale;
        }

        public void SetValuable(GameObject _v)
        {
            m_ObjToCreate = _v;
        }

        void Update()
        {
            m_ActMgr.Update();
        }

        public void ShowHallo(bool _value)
        {
            m_Hallo.GetComponent<Renderer>().enabled = _value;
            // Stops any running pulse and restores the base scale, so restarting the pulse does
            // not compound the scaling.
            m_ActMgr.Clear();
            m_Hallo.transform.localScale = m_HalloBaseScl;
            if(_value)
            {
                ComputeBreath();
            }
        }

        void ComputeBreath()
        {
            var _Seri = new ActionSerie();
            _Seri.m_IsLooping = true;

            // The scale is captured once. The halo then pulses between 1× and 2× of it, taking 1 s
            // each way, and loops.
            var Scl = m_Hallo.transform.localScale;
            var ActInt = new ActionInterpolate(Ease.Linear, 1f, 2f, 1f, null); 
            ActInt.m_UpdateValue += () =>
            {
                m_Hallo.transform.localScale = Scl * ActInt.GetValue();
            };

            var ActInt2 = new ActionInterpolate(Ease.Linear, 2f, 1f, 1f, null); 
            ActInt2.m_UpdateValue += () =>
            {
                m_Hallo.transform.localScale = Scl * ActInt2.GetValue();
            };

            _Seri.AddAction(ActInt);
            _Seri.AddAction(ActInt2);
            m_ActMgr.Add(_Seri);
        }

        public bool Compare(Ecaille _ec)
        {
            return m_Vlb.Value == _ec.m_Vlb.Value;
        }

        /// <summary>
        /// SetValuable must have been called first, because this instantiates m_ObjToCreate.
        /// </summary>
        public void Compute(int _N)
        {
            // Removes any previous content, so calling Compute again replaces the value instead of
            // stacking objects.
            m_Root.ClearAllChild();
            var _vlb = instantiator.InstantiatePrefab(m_ObjToCreate);
            _vlb.transform.parent = m_Root.transform;
            _vlb.transform.localPosition = Vector3.zero;
            _vlb.transform.localScale = Vector3.one;
            _vlb.transform.localRotation = Quaternion.identity;
            _vlb.GetComponent<Valuable>().SetValue(_N, 1000f);
            
            m_Vlb = _vlb.GetComponent<Valuable>();
            ComputeHallo();
        }

        void ComputeHallo()
        {
            var _Bounds = m_Root.BoundsRender();
            // The halo is 1.5 times the larger side of the content: 2×1 bounds give a scale of 3.
            float _Size = Mathf.Max(_Bounds.size.x, _Bounds.size.y) * 1.5f;
            m_Hallo.transform.localScale = Vector3.one * _Size;
            m_HalloBaseScl = m_Hallo.transform.localScale;
        }
    }
}
