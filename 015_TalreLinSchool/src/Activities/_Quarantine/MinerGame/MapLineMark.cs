/*
 * Label on the map line that holds one integer value. Compute places its arrow and text above or
 * below the line (offsets 0.3 and 1) so MapLine can alternate neighbouring labels.
 */
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class MapLineMark : MonoBehaviour
    {
        [SerializeField] private GameObject m_Cptr;
        [SerializeField] private GameObject m_Arrow;
        [SerializeField] private TextMesh m_TextM;

        private int m_Value;

        public int Value
        {
            get { return m_Value; }
        }

        public void Compute(bool _up)
        {
            float sens = _up ? 1 : -1;
            m_Arrow.transform.localPosition = new Vector3(0, .3f * sens, 0);
            m_Cptr.transform.localPosition = new Vector3(0, 1 * sens, 0);
        }

        public void SetValue(int _Val)
        {
            m_Value = _Val;
            m_TextM.text = _Val.ToString();
        }
    }
}
