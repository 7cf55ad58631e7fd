/*
 * Serializable plain data holding an orientation flag, a division flag and two integer dimensions,
 * editable in the Unity Inspector.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    [Serializable]
    public class SushiModel
    {
        [SerializeField] public bool isVertical;
        [SerializeField] public bool isDivision;
        [SerializeField] public int dimensionX;
        [SerializeField] public int dimensionY;
    }
}
