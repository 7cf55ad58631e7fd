/*
 * Shows whatever string SetValue receives on the serialized TextMesh, storing nothing else.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class Bloc : MonoBehaviour
    {
        [SerializeField]
        TextMesh m_Txt;
        public void SetValue(string _v)
        {
            m_Txt.text = _v;
        }

    }
}
