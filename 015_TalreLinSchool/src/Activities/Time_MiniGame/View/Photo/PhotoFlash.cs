/*
 * Plays a flash by fading a canvas group from fully opaque to transparent over duration with the
 * chosen ease. It is triggered by DoFlash or by ticking the flash field, which Update consumes
 * once and then clears.
 */
using VALROVIA.Core.Math;
using UnityEngine;
using TalreLin.School.Utilities;


namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
    public class PhotoFlash : MonoBehaviour
    {
        #region Variables

        [SerializeField] private float duration = 1f;                         
        [SerializeField] private Ease ease = Ease.CircOut;                
        /// <summary>
        /// Its alpha is what the fade drives, so it must be assigned before a flash.
        /// </summary>
        public CanvasGroup canvasGroup;                                       
        [SerializeField] private bool flash;                                  
        #endregion
        #region Unity methods

        private void Update()
        {
            if (flash)                                                            
            {                                                                     
                DoFlash();                                                        
                flash = false;                                                    
            }                                                                     
        }

        #endregion
        #region Public methods

        public void DoFlash()
        {
            // Stopping first lets a new flash restart the fade from opacity 1 instead of running
            // alongside the previous fade.
            base.StopAllCoroutines();                                             
            
            base.StartCoroutine(AnimationUtils.Fade(canvasGroup, 1f, 0f,          
                duration, ease, false));                                                 
        }

        #endregion
    }
}
