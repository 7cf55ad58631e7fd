/*
 * A quiz slot that accepts an answer dropped on its spot or passed to SetAnswer. It keeps a
 * non-draggable copy centred on itself, hides its placeholder renderer and destroys the object it
 * was given. Reset removes the copy and shows the placeholder again.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;


namespace TalreLin.School.Activities.Equation_Quiz
{
    public class Interro : ValuableQuiz
    {
        [SerializeField]
        private ValuableSpot m_VlbSpot;
        [SerializeField]
        private GameObject m_Rnd;

        void Awake()
        {
            m_VlbSpot.m_OnCompute += OnCompute;
        }

        void OnCompute(ValuableBase _Vlb)
        {
            // A null result from the spot is ignored.
            if (_Vlb != null)
            {
                SetAnswer(_Vlb);
            }
        }

        public override void SetAnswer(ValuableBase _vlb)
        {
            // The copy is what the base class stores; the given object is destroyed at the end, so
            // callers must not reuse it.
            GameObject go = instantiator.InstantiatePrefab(_vlb.gameObject);
            ValuableBase copy = go.GetComponent<ValuableBase>();
            go.DestroyAll<Dragable>();
            base.SetAnswer(copy);
            copy.transform.parent = transform;
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localScale = Vector3.one;
            m_Rnd.SetActive(false);
            instantiator.InstantiateComponent<RendererAnchor>(copy.gameObject).Compute();
            Destroy(_vlb.gameObject);
        }

        public override void Reset()
        {
            base.Reset();
            if(m_VlbAnswer!=null) Destroy(m_VlbAnswer.gameObject);
            m_Rnd.SetActive(true);
        }
    }
}
