/*
 * One digit cell of the code view. Its Text and Image properties read and write the serialized
 * Text and Image components directly, so both must be assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable InconsistentNaming

namespace TalreLin.School.Hub.SessionGuidelines.BananaCode.Scripts
{
    public class BananaDigitView : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Text text;

        public string Text
        {
            get { return text.text; }
            set { text.text = value; }
        }   
        public Sprite Image {
            get { return image.sprite; }
            set { image.sprite = value; }
        }
    }
}
