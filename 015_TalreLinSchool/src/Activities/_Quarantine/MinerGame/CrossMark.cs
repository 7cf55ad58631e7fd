/*
 * Stores an integer and shows it as text on a serialized TextMesh; SetValue updates both, and
 * Value returns the stored number.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class CrossMark : MonoBehaviour
    {
       
        [SerializeField]
        TextMesh m_TextM;
        int m_Value;
        public int Value { get { return m_Value; } }
        public void SetValue(int _v)
        {
            m_Value = _v;
            m_TextM.text = _v.ToString();
        }

    }
}
