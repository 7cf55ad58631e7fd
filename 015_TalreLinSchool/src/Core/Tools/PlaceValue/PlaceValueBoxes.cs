/*
 * Passes one pause flag to all three Box fields, freezing (true) or releasing (false) the physics
 * of every cube they hold.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueBoxes : MonoBehaviour
    {
        [SerializeField] private Box boxUnite;
        [SerializeField] private Box boxDizaine;
        [SerializeField] private Box boxCentaine;

        public void PauseBoxes(bool _pause)
        {
            boxUnite.PauseCube(_pause);
            boxDizaine.PauseCube(_pause);
            boxCentaine.PauseCube(_pause);
        }
    }
}
