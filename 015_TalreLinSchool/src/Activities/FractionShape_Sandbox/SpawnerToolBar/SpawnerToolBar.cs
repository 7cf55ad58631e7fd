/*
 * Component with empty Start and Update methods; it adds no behaviour.
 */
using UnityEngine;

namespace TalreLin.School.Activities.FractionShape_Sandbox.SpawnerToolBar
{
    public class SpawnerToolBar : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
