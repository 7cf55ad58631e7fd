/*
 * Operand node view shown as an image, exposing the image's sprite and tint colour as read-write
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeOperandImage : AlgoCodeNodeView
    {
        [SerializeField]
        Image image;

        public Sprite Image { get => image.sprite; set => image.sprite = value; }
        public Color Color { get => image.color; set => image.color = value; }
    }

}
