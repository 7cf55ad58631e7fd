using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    /// <summary>
    /// Holds a Rigidbody reference and has no behaviour.
    /// </summary>
    public class CubeMover : MonoBehaviour
    {
        [SerializeField] private Rigidbody cubeRigidbody;

        // Update is called once per frame
        void Update()
        {
            
        }
    }


}
