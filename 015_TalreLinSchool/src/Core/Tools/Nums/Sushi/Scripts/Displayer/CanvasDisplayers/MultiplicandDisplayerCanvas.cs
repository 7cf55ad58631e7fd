/*
 * Colours one belt for a given multiplicand value and multiplier. The value indexes an
 * eleven-entry hex colour table (indices 0 to 10), and two cases swap in a square sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Activities.Time_Sandbox;


namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.CanvasDisplayers
{
    public class MultiplicandDisplayerCanvas : MonoBehaviour
    {
        private readonly string[] beltColors = new string[] { "000000ff",
                                                                "8366b9ff",
                                                                "ffb400ff",
                                                                "ff0000ff",
                                                                "8eb200ff",
                                                                "bab4aeff",
                                                                "ff6000ff",
                                                                "00a8ffff",
                                                                "ff7dd3ff",
                                                                "8f5449ff",
                                                                "000000ff" };

        [SerializeField]
        private Image background;

        [SerializeField]
        private Sprite m_beltTextureSquare;

        [SerializeField]
        private Sprite m_beltTextureSquareBlack;

        public void ComputeMultiplicand(int multiplicand, int multiplier)
        {
            // Values outside 0 to 10 fall outside the table and throw.
            background.color = beltColors[multiplicand].HexaToColor32();

            // Value 10 with multiplier 10 or more, such as (10, 12), takes the black square with a
            // white, untinted colour. This branch also catches (10, 10), so the next one applies
            // only below 10, such as (7, 7). Other pairs keep the prefab's sprite and get only the
            // colour.
            if (multiplicand == 10 && multiplier >= 10)
            {
                background.sprite = m_beltTextureSquareBlack;
                background.color = Color.white;
            }
            else if (multiplier == multiplicand)
            {
                background.sprite = m_beltTextureSquare;
            }
        }
    }
}
