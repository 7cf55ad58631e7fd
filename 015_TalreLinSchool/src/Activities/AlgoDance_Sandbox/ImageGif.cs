/*
 * Plays a sprite sequence on an Image like an animated GIF, advancing one sprite per delay while
 * enabled; the index survives a disable, so re-enabling resumes where it stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.AlgoDance_Sandbox
{
    public class ImageGif : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private float delay = 0.1f;
        
        [SerializeField]
        private Sprite[] sprites;

        private int index;

        private void OnEnable()
        {
            StartCoroutine(Animate());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }
        
        private IEnumerator Animate()
        {
            while (enabled)
            {
                // Post-increment then modulo wraps the index: with 3 sprites it shows 0, 1, 2, 0.
                image.sprite = sprites[index++];
                index %= sprites.Length;
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
