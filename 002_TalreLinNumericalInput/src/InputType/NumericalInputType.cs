/*
 * Defines an asset, created from the editor menu, that holds a display name and icon for a kind of
 * numerical input.
 */
using UnityEngine;

namespace TalreLin.NumericalInput.InputType
{
    [CreateAssetMenu(fileName = "NumericalInputType", menuName = "ScriptableObjects/Numerical Input Type", order = 0)]
    public class NumericalInputType : ScriptableObject
    {
        public string displayName;
        public Sprite icon;
    }
}
