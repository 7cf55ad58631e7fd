/*
 * When this object is destroyed, it destroys the texture of the vignette image's sprite, sparing
 * the shared page-not-found texture passed to Init; without Init nothing is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Books
{
    public class VignetteMemoryReleaser : MonoBehaviour
    {
        [SerializeField]
        private Image vignette;
        private Sprite pageNotFound;

        public void Init(Sprite pageNotFound)
        {
            this.pageNotFound = pageNotFound;
        }

        private void OnDestroy()
        {
            var s = vignette.sprite;
            if (s != null && s.texture != null && this.pageNotFound != null && s.texture != pageNotFound.texture)
            {
                DestroyImmediate(s.texture);
                s = null;
            }
        }

    }
}
