/*
 * Animates a sprite strip and stretches it between two points. Update moves to the next sprite,
 * wrapping at the end, once more than treshold seconds have passed. AnchorePoints places the
 * object at the midpoint, rotates the sprite to lie along the line and scales its height to the
 * distance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.FxSnap
{
    public class Beam : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private List<Sprite> sprites;
        [SerializeField] private float treshold = .1f;
        
        private float timeStamp;
        private int currentIndex;

        private void Update()
        {
            if(Time.time - timeStamp > treshold)
            {
                currentIndex++;
                currentIndex %= sprites.Count;
                spriteRenderer.sprite = sprites[currentIndex];
                timeStamp = Time.time;
            }
        }

        public void AnchorePoints(Vector3 pt1, Vector3 pt2)
        {
            float distance = Vector3.Distance(pt1, pt2);

            Vector3 diff = pt2 - pt1;

            // Atan2 gives the line's angle from the x axis, and the extra 90 degrees lays the
            // sprite's y axis along the line. A line pointing along +x gives 90 degrees.
            float angle = (Mathf.Atan2(diff.y, diff.x) + (Mathf.PI * .5f)) * Mathf.Rad2Deg;

            Sprite sprite = sprites[currentIndex];
            // The y scale stretches the sprite to the full distance, for example a 2 unit sprite
            // over 6 units scales by 3.
            float heightUnits = sprite.textureRect.height / sprite.pixelsPerUnit;
            spriteRenderer.transform.localScale = new Vector3(1f, distance / heightUnits, 1f);
            spriteRenderer.transform.rotation = Quaternion.Euler(0f, 0f, angle);

            transform.position = pt1 + (diff * 0.5f);
        }

        public void SetColor(Color _color)
        {
            spriteRenderer.color = _color;
        }
    }
}
