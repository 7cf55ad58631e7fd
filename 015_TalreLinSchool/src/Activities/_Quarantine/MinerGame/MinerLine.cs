/*
 * Builds the mine line as one labelled bloc per integer from _from to _to, spaced 3.1 units apart,
 * and converts between indices and x positions with that same step. Other components place the
 * cart, gems and map cursor through GetPos and GetIdx, so this step is the unit they all share.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class MinerLine : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;
        [SerializeField] private GameObject m_Root;
        [SerializeField] private Bloc m_BlocPrefab;
        [SerializeField] private GameObject m_RootMiner;
        [SerializeField] private GameObject m_RootGems;

        private List<Bloc> m_LBlocs = new List<Bloc>();
        private float m_Step = 3.1f;
        private int m_BornMin;
        private int m_BornMax;

        public int BornMin
        {
            get { return m_BornMin; }
        }

        public int BornMax
        {
            get { return m_BornMax; }
        }

        public GameObject RootMiner
        {
            get { return m_RootMiner; }
        }

        public GameObject RootGems
        {
            get { return m_RootGems; }
        }

        public void Init(int _from, int _to)
        {
            m_BornMin = _from;
            m_BornMax = _to;

            m_Root.ClearAllChild();

            // Both ends get a bloc: 0 to 10 makes 11 blocs labelled 0 through 10.
            int nbrBlocs = Mathf.Abs(_from - _to);
            for (int i = 0; i < (nbrBlocs + 1); i++)
            {
                Bloc bloc = instantiator.InstantiatePrefabForComponent<Bloc>(m_BlocPrefab);
                bloc.transform.SetParent(m_Root.transform);
                m_LBlocs.Add(bloc);
                bloc.transform.localPosition = new Vector3(i * m_Step, 0, 0f);
                bloc.SetValue((_from + i).ToString());
            }
        }

        /// <summary>
        /// Shifting the root by _x steps, with _x equal to the first label, puts the bloc labelled
        /// v at v * 3.1, which is what GetPos(v) returns.
        /// </summary>
        public void SetLinePosition(int _x)
        {
            m_Root.transform.localPosition = new Vector3(_x * m_Step, 0, 0);
        }

        public Vector3 GetPos(int _idx)
        {
            return new Vector3(_idx * m_Step, 0, 0);
        }

        public int GetIdx(Vector3 _pos)
        {
            // Rounds to the nearest index: x 6.0 gives 6.0 / 3.1 = 1.94, which is index 2.
            return Mathf.RoundToInt(_pos.x / m_Step);
        }
    }
}
