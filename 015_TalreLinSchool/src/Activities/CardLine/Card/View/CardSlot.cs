/*
 * Tints a slot image while Highlight is set, pulsing between white and hightlightColor, and eases
 * it back to white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Card.View
{
    public class CardSlot : MonoBehaviour
    {
        public bool Highlight { get; set; }

        public float highlightSpeed = 2.0f;

        [SerializeField]
        private Image image;

        [SerializeField]
        private Color hightlightColor;

        private void Update()
        {
            if (Highlight)
            {
                // PingPong gives a triangle wave from 0 to 1 and back; at speed 2 a full pulse
                // takes 1 s.
                image.color = Color.Lerp(Color.white, hightlightColor, Mathf.PingPong(Time.time * highlightSpeed, 1.0f));
            }
            else
            {
                // Moves 40% of the remaining way to white every frame, so how long the fade takes
                // depends on frame rate.
                image.color = Color.Lerp(image.color, Color.white, 0.4f);
            }
        }
    }
}
