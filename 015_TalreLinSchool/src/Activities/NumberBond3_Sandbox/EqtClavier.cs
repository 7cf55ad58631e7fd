/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public class EqtClavier : MonoBehaviour
    {
        void Start() {}
        void Update() {}
    }
}
