/*
 * Plays one clip when the view is shown and another when it is hidden, at the camera position
 * saved in Start. The coroutine ends at once, so the visibility change does not wait for the clip.
 */
using System.Collections;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Implementation of a view handler that plays audio clip for appearance/disappearance
    /// </summary>
    public class ViewAudioHandler : ViewHandler
    {
        [SerializeField] private AudioClip visibleAudio;
        [SerializeField] private AudioClip invisibleAudio;
        /// <summary>
        /// Read once in Start; later camera movement is not followed.
        /// </summary>
        private Vector3 cameraPosition;

        private void Start()
        {
            this.cameraPosition = Camera.main.transform.position;
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            AudioSource.PlayClipAtPoint(visible ? visibleAudio : invisibleAudio, cameraPosition);
            yield break;
        }
    }
}
