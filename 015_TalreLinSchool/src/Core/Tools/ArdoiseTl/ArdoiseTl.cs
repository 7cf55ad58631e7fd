/*
 * Component with empty Start and Update methods; it does nothing at run time.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.ArdoiseTl
{
    public class ArdoiseTl : MonoBehaviour
    {

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
