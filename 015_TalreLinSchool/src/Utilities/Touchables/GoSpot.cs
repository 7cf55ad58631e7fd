using Zenject;
using UnityEngine;

namespace TalreLin.School.Utilities.Touchables
{
    /// <summary>
    /// Script pour gérer les GoSpots (Spots bonus du jeu Muscle Memory)
    /// </summary>
    public class GoSpot : DrageableSpot<MonoBehaviour>
    {}
}
