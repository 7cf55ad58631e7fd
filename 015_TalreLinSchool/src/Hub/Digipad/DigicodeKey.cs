/*
 * Holds the digit that a digipad key adds to the code.
 */
using UnityEngine;

namespace TalreLin.School.Hub.Digipad
{
    public class DigicodeKey : MonoBehaviour
    {
        public uint keyValue;
    }
}
